/*
 * Represents one map tile that characters can enter and that can be searched for resources. It
 * also stores the resources found there and carries point-of-interest data. Init wires the signal
 * bus, the entrance point and the resource-container listener. Load then applies tile stats, and
 * must run after Init because it uses the signal bus and the POI provider that Init stores.
 * Entries and exits arrive as signals keyed by this tile and update the character, group and
 * billboard lists. Scavenge work is created lazily on the first player-group entry; crates it
 * finds go into ResourcesContainer, whose update event keeps one map icon per held resource.
 */
using System;
using System.Collections.Generic;
using Controllers;
using Controllers.Time;
using Core;
using GameInput;
using Gameplay.Core;
using Gameplay.Core.EnterableSystem;
using Gameplay.Core.EnterableSystem.EnterExitStrategies;
using Gameplay.Core.EnterableSystem.Signals;
using Gameplay.Core.Icons;
using Gameplay.GameResources;
using Gameplay.ObjectOnMap.POI;
using Gameplay.Scavenge;
using Gameplay.Units;
using Gameplay.Units.Characters;
using Gameplay.Units.Enemy;
using Gameplay.Units.Interfaces;
using Gameplay.Units.Player;
using Gameplay.Units.Virtual;
using JutsuGamesConfig;
using MapOperator.Runtime.Data;
using MapOperator.Runtime.Data.ConvertedData;
using MapOperator.Runtime.Data.Dto;
using MapOperator.Runtime.Geography.Coordinates;
using MapOperator.Runtime.Utils.Extensions;
using MapTiler;
using TMPro;
using UI.InfoPanels;
using UI.MapIcons;
using UI.Tooltips;
using UnityEngine;
using Utilities.Extensions;
using Zenject;

namespace Expedition
{
    public sealed class ExpeditionTilerTile : TilerTile, ILair, IEnterable, INeedRefreshUI, IScavengable, IStorage, IFightable, IPoiIcon
    {
        /// <summary>
        /// Crates found by scavenging are added here through AddResourceWithIcon. Its
        /// OnResourcesUpdated event, hooked in Init, is what creates, refreshes and removes the
        /// resource icons.
        /// </summary>
        public ResourcesContainer ResourcesContainer { get; } = new ResourcesContainer(100000000, false);
        public int MarkedAsLairCount { get; set; }
        public event Action<IScavengable> OnScavenged;
        public bool IsFightInside { get; set; }
        public bool Scavengable { get; private set; }
        public bool Walkable { get; private set; }
        public float FightTime { get; set; }
        public bool IsScavengingInitialized { get; private set; }
        public TileStats Stats { get; private set; }
        /// <summary>
        /// Only written by OnSpawnHordeInside or from outside, as gameplay time.
        /// </summary>
        public float LastSpawnedHordeTime { get; set; }

        #region SerilizeField

        [SerializeField] private ExpeditionConfig expeditionConfig;
        [SerializeField] private TextMeshProUGUI debugText;

        #endregion

        /// <summary>
        /// Derived from the tile stats in Load.
        /// </summary>
        public ExpeditionTileType.TileAreaType areaType;

        public event Action<GameObject> refreshUI;

        /// <summary>
        /// Gets one entry per entered signal. On exit, List.Remove drops the first matching entry.
        /// </summary>
        private readonly List<ICharacter>
            _charactersInside = new List<ICharacter>();

        /// <summary>
        /// Holds each group at most once. A group is added when its first member enters and removed
        /// when a member exits while the group no longer reports being inside an enterable.
        /// </summary>
        private readonly List<IGroup> _groupsInside = new List<IGroup>();
        /// <summary>
        /// Holds at most one icon per resource id, kept in step with ResourcesContainer by
        /// AddOrRefreshResourceIcon.
        /// </summary>
        private readonly Dictionary<ResourceID, ResourceIcon> _resourceIcons = new Dictionary<ResourceID, ResourceIcon>();
        private List<PoiData> _pointsOfInterest = new List<PoiData>();

        private SignalBus _signalBus;
        private DelayedExitStrategy _enterExitStrategy;
        private ResourcesToFindProvider _resourcesToFindProvider;
        private PlayerAffiliationProvider _playerAffiliationProvider;
        private TileBillboardsHandler _tileBillboardsHandler;
        private float _buildingsVolume;
        public ScavengeWork ScavengeWork { get; set; }
        private ResourceIconFactory _resourceIconsFactory;

        private SquadsController _squadsController;
        private ExpeditionPoiDataProvider _poiDataProvider;

        
        /// <summary>
        /// A single-element array set in Init. Pivot, GetEntrances, GetClosestEntrance and
        /// GetDrivewayEndPosition all resolve to this one point, so none of them work before Init.
        /// </summary>
        private Vector3[] _entrance;
        public PoisIconContainer _poisIconContainer { get; private set; }
        public List<PoiData> PointsOfInterest => _pointsOfInterest;
        public Vector3 Pivot => _entrance[0];
        public float Volume => _buildingsVolume;
        public bool Culling => false;
        IReadOnlyList<ICharacter> IEnterable.CharactersInside => _charactersInside;
        public IReadOnlyList<IGroup> GroupsInside => _groupsInside;
        public IReadOnlyList<ICharacter> CharactersInside => _charactersInside;

        public IReadOnlyDictionary<PoiArchetype, int> PoiTypeOccurences => _poiTypeOccurences;
        /// <summary>
        /// Filled by the POI data provider during Load.
        /// </summary>
        private Dictionary<PoiArchetype, int> _poiTypeOccurences = new Dictionary<PoiArchetype, int>();

        /// <summary>
        /// Null until SetPoiIconContainer has been given a container, and again after DestroyPois.
        /// </summary>
        public ICollection<PoiMapIcon> PoiMapIcons => _poisIconContainer?.PoiIcons;

        #region Events

        /// <summary>
        /// Static, so subscribers outlive any single tile; ClearStaticEvents drops all of them at
        /// once.
        /// </summary>
        public static event Action<ExpeditionTilerTile> OnExpeditionTileScavengeUpdate;
        
        public static event Action<ExpeditionTilerTile> OnSquadEnterExpeditionTile;

        #endregion

        /// <summary>
        /// Must run before Load and before any character enters. Signals are declared and
        /// subscribed with this tile as the identifier, and base.Init runs only after every
        /// collaborator is stored.
        /// </summary>
        public void Init(Vector2 tileSize, Vector2 screenPos, GoogleGeoTileCoordinate coordinate, SignalBus signalBus,
            SquadsController squadsController,
            CoroutineRunner coroutineRunner, ResourcesToFindProvider resourcesToFindProvider,
            PlayerAffiliationProvider playerAffiliationProvider, BillboardsPoolManager billboardsPoolManager,
            ResourceIconFactory resourceIconsFactory, ExpeditionPoiDataProvider expeditionPoiDataProvider)
        {
            debugText.enabled = false;

            _squadsController = squadsController;
            _enterExitStrategy = new DelayedExitStrategy(this, coroutineRunner);
            _entrance = new[] {ExpeditionGrid.TileCoordToWorldPosition(coordinate, true)};
            _resourcesToFindProvider = resourcesToFindProvider;
            _playerAffiliationProvider = playerAffiliationProvider;
            _signalBus = signalBus;
            // Both signal types are declared for this tile's id before the handlers below
            // subscribe to that id.
            _signalBus.DeclareSignal<EnteredEnterableSignal>(this);
            _signalBus.DeclareSignal<ExitedEnterableSignal>(this);
            _signalBus.SubscribeId<EnteredEnterableSignal>(this, OnCharacterEntered);
            _signalBus.SubscribeId<ExitedEnterableSignal>(this, OnCharacterExited);
            _tileBillboardsHandler = new TileBillboardsHandler(billboardsPoolManager, this);
            _resourceIconsFactory = resourceIconsFactory;
            _poiDataProvider = expeditionPoiDataProvider;
            base.Init(tileSize, screenPos, coordinate);

            ResourcesContainer.MarkDraggedResourceAsExchanged();
            // Removed again in OnDestroy so the container does not keep calling into a destroyed
            // tile.
            ResourcesContainer.OnResourcesUpdated += HandleStructureResourceUpdated;
        }

        public static void ClearStaticEvents()
        {
            OnExpeditionTileScavengeUpdate = null;
            OnSquadEnterExpeditionTile = null;
        }

        private void OnDestroy()
        {
            if (ResourcesContainer != null)
            {
                ResourcesContainer.OnResourcesUpdated -= HandleStructureResourceUpdated;
            }
        }

        /// <summary>
        /// Volume is capped: with totalVolume 500, tileVolumeMultiplier 2 and tileMaxVolume 800,
        /// 500 × 2 = 1000 becomes 800. Only a tile with positive volume that is walkable becomes
        /// scavengable and gets the one-shot entry subscription that creates its scavenge work.
        /// </summary>
        public void Load(TileStats stats, bool isWalkable)
        {
            areaType = ExpeditionTileType.GetAreaType(stats);
            Stats = stats;
            _buildingsVolume = Mathf.Min(stats.buildings.totalVolume * expeditionConfig.tileVolumeMultiplier,
                expeditionConfig.tileMaxVolume);
            _poiDataProvider.GeneratePoiData(this, _poiTypeOccurences);

            Walkable = isWalkable;
            if (_buildingsVolume > 0 && Walkable)
            {
                Scavengable = true;
                _signalBus.SubscribeId<EnteredEnterableSignal>(this, TryInitializeScavengeWork);
            }
        }
        
        
        public bool CanGoToTile()
        {
            return Walkable;
        }

        /// <summary>
        /// Acts as a toggle. If the info panel already shows this tile, it is closed; otherwise
        /// every selection is cleared and the expedition tile panel is opened and loaded with this
        /// tile.
        /// </summary>
        public void Select()
        {
            if (MonoBehaviourSingleton<InfoPanelController>.Instance.CurrentDisplayedPanel is
                ExpeditionTilePanelInfo miniInfoPanel && miniInfoPanel.Tile == this)
            {
                MonoBehaviourSingleton<InfoPanelController>.Instance.CloseCurrentPanel(InfoPanelType.expedition_tile);
                return;
            }
            
            _signalBus.Fire<ClearAllSelectedObjectsSignal>();
            ((ExpeditionTilePanelInfo) MonoBehaviourSingleton<InfoPanelController>.Instance.ShowInfoPanelType(
                InfoPanelType.expedition_tile)).Load(this);
        }

        public void OnSpawnHordeInside()
        {
            LastSpawnedHordeTime = TimeController.GameplayTime;
        }

        public Vector3[] GetEntrances()
        {
            return _entrance;
        }

        public Vector3 GetClosestEntrance(Vector3 pos)
        {
            return _entrance.GetClosest(pos);
        }

        public Vector3 GetDrivewayEndPosition()
        {
            return _entrance[0];
        }

        /// <summary>
        /// The explicit IEnterable members forward to the public ones, so both paths go through the
        /// delayed exit strategy.
        /// </summary>
        void IEnterable.Enter(ICharacter character)
        {
            Enter(character);
        }

        void IEnterable.Exit(ICharacter character)
        {
            Exit(character);
        }


        public void Enter(ICharacter character)
        {
            _enterExitStrategy.Enter(character);
        }

        public void Exit(ICharacter character)
        {
            _enterExitStrategy.Exit(character);
        }

        /// <summary>
        /// Signals for other enterables are ignored.
        /// </summary>
        private void OnCharacterEntered(EnteredEnterableSignal signal)
        {
            if ((ExpeditionTilerTile) signal.Enterable != this)
            {
                return;
            }

            OnEntered(signal.Character);
        }

        /// <summary>
        /// Soldiers are counted before the new character is added, so the squad-enter event fires
        /// only for the first soldier. With none inside, an entering soldier fires it; a second
        /// soldier finds a count of 1 and does not.
        /// </summary>
        private void OnEntered(ICharacter character)
        {
            var soldiersAmount = 0;
            foreach (var charactersInside in _charactersInside)
            {
                if (charactersInside.IsSoldier)
                {
                    soldiersAmount++;
                }
            }

            if (soldiersAmount == 0 && character.IsSoldier)
            {
                OnSquadEnterExpeditionTile?.Invoke(this);
            }
            
            AddCharacterToInside(character);
        }
        

        /// <summary>
        /// Hidden groups are revealed before the list is checked. The group's billboard is
        /// registered only the first time that group appears here.
        /// </summary>
        private void AddCharacterToInside(ICharacter character)
        {
            _charactersInside.Add(character);
            ShowHiddenGroups(character);
            if (character.IGroup != null && !_groupsInside.Contains(character.IGroup))
            {
                _groupsInside.Add(character.IGroup);
                _tileBillboardsHandler.Add(character.IGroup.Pointer.Billboard);
            }

            InvokeRefreshUI();
        }

        public void ShowHiddenGroups()
        {
            foreach (IGroup group in _groupsInside)
            {
                group.Show();
            }
        }
        /// <summary>
        /// Hidden groups are revealed only when the entering character is a worker or belongs to a
        /// player group. Any other character with no group reveals nothing.
        /// </summary>
        public void ShowHiddenGroups(ICharacter discoveredBy)
        {
        
            if (!discoveredBy.IsWorker && (discoveredBy.IGroup == null || discoveredBy.IGroup.Fraction != Fraction.Player))
                return;
        
            ShowHiddenGroups();
        }
        
        /// <summary>
        /// Returns true for any worker or soldier, whatever the group's fraction.
        /// </summary>
        public bool ArePlayerCharacterInside()
        {
            foreach (ICharacter character in CharactersInside)
            {
                if (character.IsWorker || character.IsSoldier)
                {
                    return true;
                }
            }

            return false;
        }

        private void OnCharacterExited(ExitedEnterableSignal signal)
        {
            if ((ExpeditionTilerTile) signal.Enterable != this)
            {
                return;
            }

            OnExited(signal.Character);
        }

        private void OnExited(ICharacter character)
        {
            RemoveCharacterFromInside(character);
            InvokeRefreshUI();
        }

        /// <summary>
        /// A group stays listed while it still reports being inside an enterable. The billboard
        /// handler is told whether the removed group was the last one here.
        /// </summary>
        private void RemoveCharacterFromInside(ICharacter character)
        {
            _charactersInside.Remove(character);
            if (character.IGroup != null && !character.IGroup.IsInsideEnterable() &&
                _groupsInside.Contains(character.IGroup))
            {
                _groupsInside.Remove(character.IGroup);
                _tileBillboardsHandler.Remove(character.IGroup.Pointer.Billboard, _groupsInside.Count == 0);
            }
        }

        #region IScavange

        public bool IsStockroom()
        {
            return false;
        }

        /// <summary>
        /// Only members of player-fraction groups trigger this. The handler unsubscribes itself
        /// after the first success, so the work is created once.
        /// </summary>
        private void TryInitializeScavengeWork(EnteredEnterableSignal signal)
        {
            if (signal.Character.IGroup == null || signal.Character.IGroup.Fraction != Fraction.Player)
            {
                return;
            }

            InitializeScavengeWork();
            _signalBus.UnsubscribeId<EnteredEnterableSignal>(this, TryInitializeScavengeWork);
        }

        /// <summary>
        /// Calling it again returns the existing work unchanged. Without a supplied list, the
        /// provider's crate list for this tile is shuffled. The progress, crate-found and finish
        /// handlers are attached once, at creation.
        /// </summary>
        public ScavengeWork InitializeScavengeWork(List<ResourceCrate> resourcesToFind = null)
        {
            if (ScavengeWork != null)
            {
                return ScavengeWork;
            }

            if (resourcesToFind == null)
            {
                resourcesToFind = _resourcesToFindProvider.Get(this).Shuffle();
            }

            IsScavengingInitialized = true;

            ScavengeWork = new ScavengeWork(GetScavengeWorkVolume(), resourcesToFind);
            ScavengeWork.OnResourceCrateFound += OnResourceFoundInside;
            ScavengeWork.OnProgressChange += OnScavengeWorkOfTileChange;
            ScavengeWork.OnFinish += OnScavengeFinished;
            return ScavengeWork;
        }

        /// <summary>
        /// Capped linear time. With base 10, multiplier 0.1 and Volume 200, 10 + 20 = 30, unless
        /// maxExpeditionScavengeTime is lower.
        /// </summary>
        public float GetScavengeWorkVolume()
        {
            return Math.Min(
                expeditionConfig.baseExpeditionScavengeTime + expeditionConfig.multiplierExpeditionScavengeTime * Volume,
                expeditionConfig.maxExpeditionScavengeTime);
        }

        /// <summary>
        /// Each progress change refreshes this tile's UI and also raises the static update event.
        /// </summary>
        private void OnScavengeWorkOfTileChange(float progress)
        {
            InvokeRefreshUI();
            OnExpeditionTileScavengeUpdate?.Invoke(this);
        }

        private void OnResourceFoundInside(ResourceCrate resourceCrate)
        {
            AddResourceWithIcon(resourceCrate.ResourceID, resourceCrate.Quantity);
        }

        /// <summary>
        /// Only adds to the container; icons follow through OnResourcesUpdated. If the container
        /// refuses the add, an error is logged and the amount is dropped.
        /// </summary>
        public void AddResourceWithIcon(ResourceID resource, float amount)
        {
            if (!ResourcesContainer.AddResource(resource, amount))
            {
                Debug.LogError(
                    "Found Resource in building, but building don't have space for it in ResourceContainer");

                return;
            }
        }
        
        /// <summary>
        /// Rebuilds icon state for every listed resource on any container change.
        /// </summary>
        private void HandleStructureResourceUpdated()
        {
            foreach (var resourceAndAmount in ResourcesContainer.Resources)
            {
                AddOrRefreshResourceIcon(resourceAndAmount.Key, resourceAndAmount.Value);
            }
        }
        
        /// <summary>
        /// A new icon is placed at Pivot, bound to the container and stored without a Refresh call.
        /// An existing icon is refreshed. The removal branch applies to ids still listed in
        /// Resources for which HasResource returns false.
        /// </summary>
        private void AddOrRefreshResourceIcon(ResourceID resource, float amount)
        {
            if (ResourcesContainer.HasResource(resource))
            {
                if (!_resourceIcons.ContainsKey(resource))
                {
                    var icon = _resourceIconsFactory.Create(resource, amount, Pivot, null);
                    icon.SetContainer(ResourcesContainer);
                    _resourceIcons.Add(resource, icon);
                    return;
                }

                _resourceIcons[resource].Refresh();
            }
            else
            {
                if (_resourceIcons.ContainsKey(resource))
                {
                    var icon = _resourceIcons[resource];
                    _resourceIcons.Remove(resource);
                    Destroy(icon.gameObject);
                }
            }
        }

        private void OnScavengeFinished()
        {
            OnScavenged?.Invoke(this);
        }

        private void InvokeRefreshUI()
        {
            refreshUI?.Invoke(gameObject);
        }

        /// <summary>
        /// Uses ScavengeWork directly, so the work must already exist; CanScavenge reports whether
        /// it does.
        /// </summary>
        public void Scavenge(Character character)
        {
            ScavengeWork.Execute(character);
        }

        /// <summary>
        /// Requires initialized work and no hostile group inside, counting hostile groups even when
        /// they are not visible.
        /// </summary>
        public bool CanScavenge()
        {
            if (!IsScavengingInitialized)
            {
                return false;
            }

            return !ArePlayerEnemiesInside(false);
        }

        /// <summary>
        /// Returns 1 once done, 0 before any work exists, and otherwise the work's own progress.
        /// </summary>
        public float GetScavengeProgress()
        {
            if (IsScavenged())
            {
                return 1;
            }

            if (!IsScavengingInitialized)
            {
                return 0;
            }

            return ScavengeWork.GetProgress();
        }

        public bool IsScavenged()
        {
            return IsScavengingInitialized && ScavengeWork.IsDone;
        }

        #endregion

        public bool HasResourceToTake()
        {
            return ResourcesContainer.HasResources;
        }

        /// <summary>
        /// Returns false with a null crate when the container is empty, when no resource can be
        /// picked automatically, or when removing the crate fails. Otherwise one crate leaves the
        /// container, which raises its update event.
        /// </summary>
        public bool TryTakeResourceCrate(out ResourceCrate resourceCrate)
        {
            resourceCrate = null;
            if (!HasResourceToTake())
            {
                return false;
            }

            var resID = ResourcesContainer.GetResourceIDThatCanBePickedAutomatically();
            if (resID == ResourceID.None)
            {
                return false;
            }

            if (!ResourcesContainer.RemoveCrate(resID, out var resourceCrateFromContainer))
            {
                return false;
            }

            Debug.Log($"Resource removed from building {resourceCrateFromContainer.ResourceID}");

            resourceCrate = resourceCrateFromContainer;
            return true;
        }

        /// <summary>
        /// Hostility is decided by the affiliation provider. When checkVisibility is true, hostile
        /// groups that are not visible are skipped.
        /// </summary>
        public bool ArePlayerEnemiesInside(bool checkVisibility)
        {
            foreach (IGroup group in _groupsInside)
            {
                if (_playerAffiliationProvider.Get(group.Fraction) == Affiliation.Hostile)
                {
                    if (checkVisibility && !group.IsVisible())
                    {
                        continue;
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Compares fractions directly instead of going through affiliation.
        /// </summary>
        public bool AreInfectedInside()
        {
            foreach (IGroup group in _groupsInside)
            {
                if (group.Fraction == Fraction.Infected)
                {
                    return true;
                }
            }

            return false;
        }


        public void AddPoiData(PoiData poiData)
        {
            _pointsOfInterest.Add(poiData);
        }

        public void SetPoiIconContainer(PoisIconContainer container)
        {
            _poisIconContainer = container;
        }

        /// <summary>
        /// These POI methods do nothing without a container. DestroyPois also clears the reference,
        /// so later calls do nothing as well.
        /// </summary>
        public void ActivatePois()
        {
            if (_poisIconContainer == null)
            {
                return;
            }

            _poisIconContainer.Activate();
        }

        public void DeactivatePois()
        {
            if (_poisIconContainer == null)
            {
                return;
            }

            _poisIconContainer.Deactivate();
        }

        public void DestroyPois()
        {
            if (_poisIconContainer == null)
            {
                return;
            }

            _poisIconContainer.Destroy();
            SetPoiIconContainer(null);
        }

        #region Debug

        /// <summary>
        /// Asks the provider for this tile's crate list again and logs a count per resource id plus
        /// the total.
        /// </summary>
        public void LogResources()
        {
            var resourcesToLog = new Dictionary<ResourceID, int>();
            foreach (var resource in _resourcesToFindProvider.Get(this))
            {
                if (!resourcesToLog.ContainsKey(resource.ResourceID))
                {
                    resourcesToLog.Add(resource.ResourceID, 1);
                }
                else
                {
                    resourcesToLog[resource.ResourceID]++;
                }
            }

            var count = 0;
            foreach (var resource in resourcesToLog)
            {
                Debug.Log($"{resource.Key} | {resource.Value}");
                count += resource.Value;
            }

            Debug.Log($"Total {count}");
        }
        

        /// <summary>
        /// Logs every tag of every point of interest in turn.
        /// </summary>
        public void LogTags()
        {
            foreach (var poi in _pointsOfInterest)
            {
                foreach (var tag in poi.Tags)
                {
                    Debug.Log($"tag {tag}");
                }
            }
        }

        #endregion
        
    }
}
