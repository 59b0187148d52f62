/*
 * Turns one raw map building into a playable structure: injection stores the raw geometry, caps
 * its volume, builds wall data and the enter/exit signal subscriptions, then starts the structure
 * state machine, which either destroys the building at once or leaves it Abandoned. The capped
 * volume scales nearly every derived number: adaptation, repair and deadaptation costs and times,
 * worker counts, storage, scavenge space and horde limits. Characters and their groups are tracked
 * through entered and exited signals, and the first entry of a player group can create the
 * scavenge work whose found crates land in the resource container. Walls, entrances and driveways
 * supply the positions that workers, vehicles and attackers move to.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Controllers;
using Controllers.Time;
using Core;
using Core.Configs;
using Data.Building;
using Data.Resorces;
using EventsSystem;
using EventsSystem.EventMethods.Attributes;
using EventsSystem.Triggers;
using GameInput.Interfaces;
using Gameplay.Core;
using Gameplay.Core.EnterableSystem;
using Gameplay.Core.EnterableSystem.EnterExitStrategies;
using Gameplay.Core.EnterableSystem.Signals;
using Gameplay.Core.Icons;
using Gameplay.GameResources;
using Gameplay.Guns;
using Gameplay.InGameResources;
using Gameplay.MapLayers;
using Gameplay.ObjectOnMap.POI;
using Gameplay.ObjectsSearching;
using Gameplay.Rebuilding;
using Gameplay.Rebuilding.StateMachine;
using Gameplay.Scavenge;
using Gameplay.Units;
using Gameplay.Units.Characters;
using Gameplay.Units.Cursors;
using Gameplay.Units.Enemy;
using Gameplay.Units.Interfaces;
using Gameplay.Units.Player.Workers.WorkSystem;
using Gameplay.Units.States;
using Gameplay.Units.Virtual;
using Gameplay.Units.Workers.WorkSystem.Works;
using JetBrains.Annotations;
using MapEssentials.Extensions;
using MapEssentials.Temp;
using MapOperator.Runtime.Data.ConvertedData;
using MapOperator.Runtime.Geography.Coordinates;
using MapOperator.Runtime.MapObjects;
using MapOperator.Runtime.Utils.Collections;
using MapOperator.Runtime.Utils.Extensions;
using MapOperator.Runtime.Utils.Geometry;
using Pathfinding;
using RBush;
using ScriptableObjectScripts.Containers;
using ScriptableObjectScripts.Radio;
using UI.InfoPanels;
using UI.MapIcons;
using Unity.Mathematics;
using UnityEngine;
using Utilities;
using Utilities.Extensions;
using Zenject;
using Random = Unity.Mathematics.Random;
using Cameras;


namespace Gameplay.Buildings
{
    /// <summary>
    /// Map building component that also fills the lair, enterable, scavengeable, storage, fightable
    /// and icon contracts. It needs an outline, a mesh renderer, a mesh collider and a structure
    /// appearance on the same object. The mesh collider is what TryGetAttackPoint compares raycast
    /// hits against.
    /// </summary>
    [RequireComponent(typeof(BuildingOutline))]
    [RequireComponent(typeof(UnityEngine.MeshRenderer), typeof(UnityEngine.MeshCollider))]
    [UnityEngine.RequireComponent(typeof(StructureAppearance))]
    public class Building : Structure, IBoundingBoxUser, ISpatialData, INeedRefreshUI, ILair, IEnterable, IShotEnterable, ISearchableObject, IScavengable, IStorage, IFightable, IPoiIcon,
        IComparable<Building>, IMarkableObject
    {
        /// <summary>
        /// A set, so a group with several members inside is held once. Only a newly added or an
        /// actually removed group fires OnGroupsInsideListChanged and touches the billboard stack.
        /// </summary>
        private readonly HashSet<IGroup> _groupsInside = new HashSet<IGroup>();
        /// <summary>
        /// One entry per character inside, appended on each entered signal and removed on each
        /// exited signal. Several loops below cast these entries to Character, so every entry must
        /// be one.
        /// </summary>
        private readonly List<ICharacter> _charactersInside = new List<ICharacter>();
        /// <summary>
        /// Characters that have this building as their house, whether or not they are inside right
        /// now; HasEnoughLivingCitizensInside asks each one's house data.
        /// </summary>
        private readonly List<Character> _livingCitizens = new List<Character>();
        /// <summary>
        /// At most one roof icon per resource type. It follows the resource container while the
        /// building is Abandoned and is emptied in any other state.
        /// </summary>
        private readonly Dictionary<GameResources.ResourceID, ResourceIcon> _resourceIcons = new Dictionary<GameResources.ResourceID, ResourceIcon>();
        /// <summary>
        /// Reused buffer: GetExtraAdaptCost clears and refills it, so the dictionary handed to an
        /// ExtraAdaptationWork changes if GetExtraAdaptCost runs again.
        /// </summary>
        private Dictionary<GameResources.ResourceID, int> _extraAdaptCost = new Dictionary<GameResources.ResourceID, int>();
        /// <summary>
        /// Event markers attached through AddMarker; each marker removes itself from this set
        /// through its OnDestroy event.
        /// </summary>
        private HashSet<EventMarker> _markers = new HashSet<EventMarker>();

        private PoisIconContainer _poisIconContainer;
        private DelayedExitStrategy _enterExitStrategy;
        private SignalBus _signalBus;
        private ResourcesController _resourcesController;
        private ResourceIconFactory _resourceIconsFactory;
        private PoiIconFactory _poiIconFactory;
        /// <summary>
        /// Entrance and driveway positions are filled together by CacheEntrancesPositions, so index
        /// i of both arrays belongs to the same entrance. They stay null until CacheNavigationData
        /// has run, and GetClosestEntrance, GetAttackPoints and GetDrivewayEndPosition read them.
        /// </summary>
        private Vector3[] _entrances;
        private Vector3[] _driveways;
        /// <summary>
        /// Gameplay time of the last FightOccuredInside call; DoseFightOccuredInsideIn and
        /// TargetType measure the time elapsed since it.
        /// </summary>
        private float _lastFightInBuildingTime;
        private BuildingBillboardsHandler _buildingBillboardsHandler;
        /// <summary>
        /// Crates still to be discovered by scavenging. The list is replaced by a shuffled one when
        /// the scavenge work is created.
        /// </summary>
        private List<ResourceCrate> _resourcesToFind = new List<ResourceCrate>();
        private GameObject[] _emblems;
        private StructureIcon.Factory _structureIconFactory;
        private FirstHqConfig _firstHqConfig;
        private InGameResources.ResourceQuantity[] _deconstructionResources;
        private ResourcesToFindProvider _resourcesToFindProvider;
        /// <summary>
        /// Set once the scavenge work exists. IsScavenged, GetScavengeProgress and CanScavenge test
        /// it before touching ScavengeWork, which is null until then.
        /// </summary>
        private bool _isScavengingInitialized;
        /// <summary>
        /// Grid tile holding the building, computed during injection from Pivot, the roof center.
        /// </summary>
        public GoogleGeoTileCoordinate TileCoordinate;
        internal BuildingMaterialChanger BuildingMaterialChanger;
        private PartialBuildingHandler _partialBuildingHandler;
        public Mesh Mesh { get; private set; }
        public ScavengeWork ScavengeWork { get; private set; }
        public DeadaptationWork DeadaptationWork { get; private set; }
        public ExtraAdaptationWork ExtraAdaptationWork { get; private set; }
        public MapOperator.Runtime.MapObjects.Building RawBuilding { get; private set; }
        public Rect AABB => RawBuilding.AABB;
        public WallsManager WallsHandler { get; private set; }
        public int MaxHordesInBuilding { get; private set; }
        public FirstHqPossibility FirstHqPossibility { get; private set; }

        public float AttackHeight { get; private set; }
        
        /// <summary>
        /// Names longer than this, counting the trailing space GetAddress appends, are shown
        /// without street and house number.
        /// </summary>
        private const int MaxCharactersInNameToShowAddress = 10;
        private const string HouseDraftId = "House";

      

        /// <summary>
        /// The building body gets a lower click priority than its floating icon (3 against 6).
        /// </summary>
        private int _clickPriority = 3;
        private int _iconClickPriority = 6;
        /// <summary>
        /// Raycast mask for TryGetAttackPoint. Walls and gates in front of the building can be hit
        /// too, and such hits then fail the collider check.
        /// </summary>
        private LayerMask _collidingObjectsMask;
        private PlayerAffiliationProvider _playerAffiliationProvider;
        private WorkersRadio _workersRadio;
        private PoiController _poiController;
        /// <summary>
        /// Building volume capped at the config maximum, and raised to the HQ minimum for an HQ
        /// adaptation. Costs, times, worker counts, capacities, scavenge space and the sort order
        /// all read this value rather than the raw volume.
        /// </summary>
        private float _volume;

        /// <summary>
        /// Markable exists before base.Awake runs. The object goes on the Building layer, one of
        /// the three layers in the attack raycast mask, and resources already dragged into the
        /// container are marked as exchanged.
        /// </summary>
        protected override void Awake()
        {
            Markable = new Markable(this);
            _collidingObjectsMask = LayerMask.GetMask("Building", "Wall", "Gate");
            gameObject.layer = LayerMask.NameToLayer("Building");
            base.Awake();
            this.ResourcesContainer.MarkDraggedResourceAsExchanged();
        }

        public Markable Markable { get; private set; }

        public override IReadOnlyList<Character> LivingCitizens => _livingCitizens;

        public IEnumerable<IGroup> GroupsInside => _groupsInside;

        public event Action<IScavengable> OnScavenged;

        public event Action<Building> OnCitizensListChange;

        public event Action OnGroupsInsideListChanged;

        public static event Action<Building, ResourceCrate> OnResourceFoundInBuilding;

        public static event Action<Building> OnSquadEnterAbandonedBuilding;

        public static event Action<Building> OnDestroyAction;

        public static event Action<Building> OnScavengeProgressUpdate;
        
        /// <summary>
        /// Center of the foundation polygon, placed in world XZ. RoofCenterPosition lifts it by the
        /// building height, and it also serves as Pivot, as the resource icon anchor and as the
        /// tile lookup point.
        /// </summary>
        public Vector3 CenterPosition => RawBuilding.Data.UnitySpacePosition.FoundationPolygon.GetCenter().ToVector3XZ();

        public Vector3 RoofCenterPosition => new Vector3(CenterPosition.x, CenterPosition.y + RawBuilding.Data.Height, CenterPosition.z);

        /// <summary>
        /// Adaptation needs a building that is unfinished, not already constructing, not being
        /// deconstructed, and whose draft is interactable. Extra adaptation and deadaptation
        /// instead need a finished building that is not being deconstructed.
        /// </summary>
        public bool CanAdapt => !IsDone && !IsAdapting && !BuildingDestruction.IsDeconstructionStarted && Draft.IsInteractable;

        public bool CanExtraAdapt => IsDone && !BuildingDestruction.IsDeconstructionStarted;

        public bool CanDeadapt => IsDone && !BuildingDestruction.IsDeconstructionStarted;

        public bool IsAdapting => StateMachine.IsConstructing;

        public BuildingDestruction BuildingDestruction { get; private set; }

        public bool HadResourcesToFind { get; private set; }

        public override IEnterable Enterable => this;

        public long ID => RawBuilding.Data.Id;

        /// <summary>
        /// Zenject entry point and the whole set-up sequence. SetData must run first because the
        /// tile lookup, the view range modifier and the cost formulas read RawBuilding and _volume.
        /// The signal bus must be stored before the enter/exit strategy subscribes on it. The state
        /// machine is created and given its start state only after every field is assigned.
        /// </summary>
        [Inject]
        public void InjectBuilding(
            MapOperator.Runtime.MapObjects.Building rawBuilding,
            ResourcesToFindProvider resourcesToFindProvider,
            ResourcesController resourcesController,
            SignalBus signalBus,
            BuildingDestruction buildingDestruction,
            StructureIcon.Factory structureIconFactory,
            EconomyConfig economyConfig,
            ViewLayersController viewLayersController,
            ResourceIconFactory resourceIconsFactory,
            StructureStateMachine.Factory structureStateMachineFactory,
            PoiIconFactory poiIconFactory,
            AdaptConfig adaptConfig,
            CoroutineRunner coroutineRunner,
            FirstHqConfig firstHqConfig,
            PlayerAffiliationProvider playerAffiliationProvider,
            WorkersRadio workersRadio,
            PoiController poiController,
            BillboardsPoolManager billboardsPoolManager)
        {
            _buildingBillboardsHandler = new BuildingBillboardsHandler(billboardsPoolManager, this);
            _playerAffiliationProvider = playerAffiliationProvider;
            _workersRadio = workersRadio;
            _poiController = poiController;
            BuildingDestruction = buildingDestruction;
            SetData(rawBuilding, adaptConfig);
            _resourcesToFindProvider = resourcesToFindProvider;
            _resourcesController = resourcesController;
            _signalBus = signalBus;
            _economyConfig = economyConfig;
            _resourceIconsFactory = resourceIconsFactory;
            _structureIconFactory = structureIconFactory;
            _firstHqConfig = firstHqConfig;
            // Declares and subscribes this building's entered and exited signals, so _signalBus
            // must be assigned above this line.
            InitializeEnterExitStrategy(coroutineRunner);
            TryGetComponent(out MeshRenderer);
            Mesh = gameObject.GetComponent<MeshFilter>().mesh;
            BuildingMaterialChanger = new BuildingMaterialChanger(this);
            _collider = GetComponent<MeshCollider>();

            // The handler is only created when absent, so one that already exists keeps its
            // partial values.
            if (_partialBuildingHandler == null)
            {
                _partialBuildingHandler = new PartialBuildingHandler();
                _partialBuildingHandler.Init(BuildingMaterialChanger, adaptConfig);
            }

            // Pivot resolves to the roof center, so RawBuilding must already be set.
            TileCoordinate = Expedition.ExpeditionGrid.WorldPosToTileCoordinate(Pivot);


            // Units inside get a view range modifier that depends on the building height.
            _insideViewRadiusModifier = _adaptConfig.GetViewRangeModifier(GetHeight());

            _poiIconFactory = poiIconFactory;

            base.InitializeStateMachine(structureStateMachineFactory);
            SetStartState();

            // A building whose start state is Demolishing skips initialising the destruction
            // helper.
            if (StateMachine.CurrentState.StateType != StructureStateType.Demolishing)
            {
                BuildingDestruction.Initialize();
            }
        }

        /// <summary>
        /// Empty, so calls through this virtual do nothing. InjectBuilding calls
        /// base.InitializeStateMachine itself once the raw data and handlers exist.
        /// </summary>
        protected override void InitializeStateMachine(StructureStateMachine.Factory factory) { }

        /// <summary>
        /// A building flagged for destruction is destroyed at once and never enters Abandoned.
        /// Every other building starts Abandoned.
        /// </summary>
        protected override void SetStartState()
        {
            if (BuildingDestruction.ShouldBeDestroyed())
            {
                BuildingDestruction.DestroyImmediately();
                return;
            }

            StateMachine.ChangeTo(StructureStateType.Abandoned);
        }

        /// <summary>
        /// Stored as given. GetPossibleDeconstructionProfit multiplies each value by the capped
        /// volume.
        /// </summary>
        public void AddDeconstructionResources(InGameResources.ResourceQuantity[] resources)
        {
            _deconstructionResources = resources;
        }

        /// <summary>
        /// Places emblems on the wall holding the first entrance and on the longest wall facing the
        /// opposite way, then removes the raw building's banners. With no entrance wall, nothing is
        /// placed. With no opposite wall, the entrance emblems stay and the banners are kept.
        /// </summary>
        public void AddEmblems()
        {
            Wall mainWall = WallsHandler.GetWallWithEntrance();

            if (mainWall == null)
            {
                return;
            }

            PlaceEmblemsOnWall(mainWall);

            List<Wall> walls = WallsHandler.GetWallsOppositeToEntrance();

            if (walls.Count == 0)
            {
                return;
            }

            //get biggest wall
            Wall biggestWall = walls[0];

            // The strict comparison keeps the first of several equally long walls.
            for (int i = 1; i < walls.Count; i++)
            {
                if (walls[i].Segment.Length > biggestWall.Segment.Length)
                {
                    biggestWall = walls[i];
                }
            }

            PlaceEmblemsOnWall(biggestWall);
            RemoveBanners();
        }

        public override void DropResources()
        {
        }

        /// <summary>
        /// Red glow marks an invalid state; a valid state removes the glow.
        /// </summary>
        public void SetVisuallyValidState(bool valid)
        {
            if (valid)
            {
                BuildingMaterialChanger.DisableGlow();
            }
            else
            {
                BuildingMaterialChanger.EnableGlow(Color.red);
            }
        }

        public void SetFirstHqPossibility(FirstHqPossibility possibility)
        {
            FirstHqPossibility = possibility;
        }
        
        /// <summary>
        /// Rebuilds the shared BuildCost dictionary, scaled by the partial handler's difference
        /// value. Without a draft it returns null and leaves BuildCost empty.
        /// </summary>
        [CanBeNull]
        protected override Dictionary<GameResources.ResourceID, int> GetBuildCost()
        {
            BuildCost.Clear();

            if (Draft == null)
            {
                return null;
            }

            GetBuildingCostForDraft(Draft, ref BuildCost, _partialBuildingHandler.DiffPartialValue);
            return BuildCost;
        }
        
        /// <summary>
        /// Adds one entry per resource with a positive cost, rounded up. Example: cost 2, volume
        /// factor 3.5, partial 0.5 gives 2 × 3.5 × 0.5 = 3.5, which is stored as 4. The result must
        /// not already hold any of the draft's resources, since Dictionary.Add throws on a
        /// duplicate key.
        /// </summary>
        public void GetBuildingCostForDraft(PlaceableObjectDraft draft, ref Dictionary<GameResources.ResourceID, int> result,
            float partialValue = 1f)
        {
            foreach (KeyValuePair<ResourceData, float> resourceQuantity in draft.ConstructionCosts)
            {
                if (resourceQuantity.Value > 0)
                {
                    int cost = Mathf.CeilToInt(resourceQuantity.Value * RawBuilding.GetVolumePerHundredMeter(_volume) * partialValue);
                    result.Add(resourceQuantity.Key.ResourceType, cost);
                }
            }
        }

        /// <summary>
        /// Instantiates emblems as children of the building, turned 180° from the wall's look
        /// rotation and scaled by the config. The prefab renderer's height sets the split: a wall
        /// no longer than twice that height gets one emblem at its middle, and a longer wall gets
        /// two, at a quarter and at three quarters. Example: height 1.5 gives a threshold of 3, so
        /// a 2.5 wall gets one emblem and a 6 wall gets emblems 1.5 and 4.5 along it. Each call
        /// replaces the _emblems array.
        /// </summary>
        protected void PlaceEmblemsOnWall(Wall wall)
        {
            var meshRenderer = _adaptConfig.EmblemPrefab.GetComponent<MeshRenderer>();

            if (meshRenderer == null)
            {
                return;
            }

            if (wall.Segment.Length <= 2 * meshRenderer.bounds.size.y)
            {
                _emblems = new GameObject[1];

                _emblems[0] = Instantiate(
                    _adaptConfig.EmblemPrefab,
                    wall.GetEmblemPosition(0.5f),
                    wall.LookAtRotation * Quaternion.Euler(0, 180, 0),
                    transform);

                _emblems[0].transform.localScale *= _adaptConfig.EmblemScale;
            }
            else
            {
                _emblems = new GameObject[2];

                _emblems[0] = Instantiate(
                    _adaptConfig.EmblemPrefab,
                    wall.GetEmblemPosition(0.25f),
                    wall.LookAtRotation * Quaternion.Euler(0, 180, 0),
                    transform);

                _emblems[0].transform.localScale *= _adaptConfig.EmblemScale;

                _emblems[1] = Instantiate(
                    _adaptConfig.EmblemPrefab,
                    wall.GetEmblemPosition(0.75f),
                    wall.LookAtRotation * Quaternion.Euler(0, 180, 0),
                    transform
                );

                _emblems[1].transform.localScale *= _adaptConfig.EmblemScale;
            }
        }

        /// <summary>
        /// Repair cost shrinks with remaining health and never drops below 1 per resource. Example:
        /// cost 10, volume factor 2, partial 1 and health 0.75 give round(10 × 2 × 1 × 0.25) = 5.
        /// At full health the product is 0 and is raised to 1. Without a draft it returns null.
        /// </summary>
        protected override Dictionary<GameResources.ResourceID, int> GetRepairCost()
        {
            RepairCost.Clear();

            if (Draft == null)
            {
                return null;
            }

            foreach (var resourceQuantity in Draft.RepairCosts)
            {
                if (resourceQuantity.Value > 0)
                {
                    var cost = Mathf.RoundToInt(resourceQuantity.Value *
                        RawBuilding.GetVolumePerHundredMeter(_volume) *
                        PartialBuildingHandler.CurrentPartialValue *
                        (1 - Health.GetHealthAmount01()));
                    cost = Mathf.Max(1, cost);
                    RepairCost.Add(resourceQuantity.Key.ResourceType, cost);
                }
            }

            return RepairCost;
        }
        
        /// <summary>
        /// Cost of raising the partial value by extraAdaptValue, priced from the construction
        /// costs. Each positive entry is rounded and kept at least 1. Example: cost 4, volume
        /// factor 3 and value 0.25 give 3.
        /// </summary>
        private Dictionary<GameResources.ResourceID, int> GetExtraAdaptCost(float extraAdaptValue)
        {
            _extraAdaptCost.Clear();

            if (Draft == null)
            {
                return null;
            }

            foreach (var resourceQuantity in Draft.ConstructionCosts)
            {
                if (resourceQuantity.Value > 0)
                {
                    var cost = Mathf.RoundToInt(resourceQuantity.Value *
                        RawBuilding.GetVolumePerHundredMeter(_volume) *
                        extraAdaptValue);
                    cost = Mathf.Max(1, cost);
                    _extraAdaptCost.Add(resourceQuantity.Key.ResourceType, cost);
                }
            }

            return _extraAdaptCost;
        }
        
        /// <summary>
        /// Total build time is the draft's per-worker time multiplied by the worker count, so
        /// larger buildings, which get more workers, also take more total time.
        /// </summary>
        protected override float GetTimeToBuild()
        {
            var time = CountMaxWorkersFromDraft() * Draft.BuildingTimeGts;

            return time;
        }
        /// <summary>
        /// Same shape as the build time, using the deadaptation worker count and the deadaptation
        /// time.
        /// </summary>
        public float GetTimeToDeadapt()
        {
            var time = CountMaxDeadaptWorkersFromDraft() * Draft.DeadaptationTimeGTS;
            
            return time;
        }
       

        /// <summary>
        /// Scaled by missing health. Example: at 60% health, 3 workers and a draft repair time of
        /// 10 give 3 × 10 × 0.4 = 12.
        /// </summary>
        protected override float GetTimeToRepair()
        {
            var time = CountMaxRepairWorkersFromDraft() * Draft.RepairTimeGTS * (1 - Health.GetHealthAmount01());

            return time;
        }
        
        /// <summary>
        /// Build time scaled by the fraction still to add, so an extraAdaptValue of 0.25 takes a
        /// quarter of a full build.
        /// </summary>
        private float GetTimeToExtraAdapt(float extraAdaptValue)
        {
            float time = CountMaxWorkersFromDraft() * Draft.BuildingTimeGts * extraAdaptValue;

            return time;
        }

        protected override float GetHeight()
        {
            return RawBuilding.Height;
        }
        
        /// <summary>
        /// Stores the raw building and derives the volume-based values. AttackHeight is the lowest
        /// building part's height minus 3, kept within 0–20. MaxHordesInBuilding is one horde per
        /// 700 units of capped volume, kept within 1–4. Example: volume 2100 gives 3 hordes, 500
        /// gives 0 raised to 1, and 5000 gives 7 lowered to 4.
        /// </summary>
        private void SetData(MapOperator.Runtime.MapObjects.Building rawBuilding, AdaptConfig adaptConfig)
        {
            RawBuilding = rawBuilding;
            _volume = Mathf.Min(RawBuilding.GetVolume(), adaptConfig.BuildingsMaxVolume);
            AttackHeight = Mathf.Clamp(BuildingExtensions.GetMinHeightOfAllBuildingParts(RawBuilding) - 3, 0f, 20f);
            MaxHordesInBuilding = Mathf.Clamp((int) (_volume / 700), 1, 4);
            // Walls are built from the foundation edges once, here.
            WallsHandler = new WallsManager(RawBuilding);
        }

        /// <summary>
        /// Destroys each banner's game object and empties the list, so a later call finds nothing
        /// to remove.
        /// </summary>
        private void RemoveBanners()
        {
            for (var i = 0; i < RawBuilding.PoiBanners.Count; i++)
            {
                Destroy(RawBuilding.PoiBanners[i].GameObject);
            }

            RawBuilding.PoiBanners.Clear();
        }
        
        /// <summary>
        /// Creates the icon on first use and wires its hover to the outline; later calls reset the
        /// existing icon instead. The icon sits at roof height, gets the click handler, the
        /// constructing colour and its click priority, and house drafts hide it at LOD level 1. A
        /// building that is already done switches the icon to its completed look straight away.
        /// </summary>
        public void SetStructureIcon(Sprite iconSprite)
        {
            if (StructureIcon == null)
            {
                structureIcon = _structureIconFactory.Create();
                structureIcon.ClickableMonoBehaviour.MouseEnter += Outline.OnMouseHover;
                structureIcon.ClickableMonoBehaviour.MouseExit += Outline.OnMouseUnhover;
                structureIcon.AssignStructure(this);
            }
            else
            {
                structureIcon.Reset();
            }

            Vector3 position = CenterPosition;
            position.y += RawBuilding.Data.Height;

            structureIcon.Initialize(iconSprite, position, transform);
            structureIcon.ClickableMonoBehaviour.AddOnReleasedPrimaryAction(OnReleasedPrimaryICursor);
            structureIcon.Painter.SetConstructingColor();
            structureIcon.ClickableMonoBehaviour.SetClickPriority(_iconClickPriority);

            if (this.Draft.Id == HouseDraftId)
            {
                structureIcon.DeactivateOnLodLevel(1F);
            }

            structureIcon.RefreshActivationState();

            if (IsDone)
            {
                structureIcon.OnStructureCompleted();
            }

            _buildingBillboardsHandler.AddStructureIcon();
        }

        /// <summary>
        /// Unhooks the hover handlers set up in SetStructureIcon; structureIcon must not be null
        /// when this is called.
        /// </summary>
        public void ClearStructureIcon()
        {
            structureIcon.ClickableMonoBehaviour.MouseEnter -= Outline.OnMouseHover;
            structureIcon.ClickableMonoBehaviour.MouseExit -= Outline.OnMouseUnhover;
            structureIcon = null;
        }
        
        /// <summary>
        /// Only drafts with a storage module change capacity, which is computed from the capped
        /// volume and the given partial value.
        /// </summary>
        public void UpdateStorage(float partialValue)
        {
            if (Draft.HasStorageModule)
            {
                int newCapacity = Draft.GetCapacity(_volume, partialValue);
                this.StructureResourceContainer.SetCapacity(newCapacity);
            }
        }
        public void UpdateProduction(float partialValue)
        {
            if (Draft.HasStorageModule)
            {
                int newCapacity = Draft.GetCapacity(_volume, partialValue);
                this.StructureResourceContainer.SetCapacity(newCapacity);
            }
        }

        /// <summary>
        /// Builds the display name in stages. It tries a name tag on any point of interest, then
        /// the building's own name tag, then a purpose taken from the first point of interest's
        /// tags in a fixed order (shop gets a " shop" suffix), and finally the building's amenity
        /// tag or a building tag other than "yes". Short names get street and house number
        /// appended, and an empty result falls back to geo coordinates.
        /// </summary>
        protected override string GetAddress()
        {
            // When no point of interest has a name and the building's own name is used, poiData
            // stays null, so the later street and number lookups see only the building's tags.
            PoiData poiData = PointsOfInterest.FirstOrDefault(
                poi => poi.Tags != null && poi.Tags.ContainsKey("name"));
            var name = "";

            if (poiData?.Tags != null)
            {
                name = poiData.Tags["name"];
            }
            else if (RawBuilding.Data.Tags.TryGetValue("name", out string buildingName))
            {
                name = buildingName;
            }
            else
            {
                string purpose;

                // no name found, describe the building by its first point of interest
                poiData = PointsOfInterest.FirstOrDefault();
                if (poiData?.Tags != null)
                {
                    if (poiData.Tags.TryGetValue("shop", out purpose))
                    {
                        name = purpose + " shop";
                    }
                    else if (poiData.Tags.TryGetValue("craft", out purpose))
                    {
                        name = purpose;
                    }
                    else if (poiData.Tags.TryGetValue("military", out purpose))
                    {
                        name = purpose;
                    }
                    else if (poiData.Tags.TryGetValue("historic", out purpose))
                    {
                        name = purpose;
                    }
                    else if (poiData.Tags.TryGetValue("power", out purpose))
                    {
                        name = purpose;
                    }
                    else if (poiData.Tags.TryGetValue("man_made", out purpose))
                    {
                        name = purpose;
                    }
                    else if (poiData.Tags.TryGetValue("amenity", out purpose))
                    {
                        name = purpose;
                    }
                    else if (poiData.Tags.TryGetValue("building", out purpose))
                    {
                        name = purpose;
                    }
                }

                // Still empty when there is no point of interest or none carries a listed tag. A
                // building tag equal to "yes" is skipped.
                if (name.Length == 0)
                {
                    if (RawBuilding.Data.Tags.TryGetValue("amenity", out purpose))
                    {
                        name = purpose;
                    }
                    else if (RawBuilding.Data.Tags.ContainsKey("building") && RawBuilding.Data.Tags["building"] != "yes")
                    {
                        name = RawBuilding.Data.Tags["building"];
                    }
                }
            }

            // The trailing space separates the name from the street and also counts toward the
            // length limit below.
            if (name.Length > 0)
            {
                name += " ";
            }

            name = name.Replace(Environment.NewLine, string.Empty);
            // Example: "cafe " is 5 characters, so the street, a space and the house number are
            // appended. "bakery shop " is 12 characters and is returned as it is.
            if (name.Length <= MaxCharactersInNameToShowAddress)
            {
                if (RawBuilding.Data.Tags.TryGetValue("addr:street", out string adressStreet))
                {
                    name += adressStreet;
                }
                else if (poiData?.Tags != null && poiData.Tags.TryGetValue("addr:street", out adressStreet))
                {
                    name += adressStreet;
                }
                else
                {
                    // When neither the building nor the chosen point of interest carries a street
                    // tag, the nearest road name is used.
                    name += PathfindingUtils.GetNearestRoadName(transform.position);
                }

                if (name.Length > 0)
                {
                    name += " ";
                }

                if (RawBuilding.Data.Tags.TryGetValue("addr:housenumber", out string adressNumber))
                {
                    name += adressNumber;
                }
                else if (poiData?.Tags != null && poiData.Tags.TryGetValue("addr:housenumber", out adressNumber))
                {
                    name += adressNumber;
                }
            }

            // Reached only when every source produced nothing.
            if (name.Length == 0)
            {
                name = _map.GetGeoCoordinates(Position);
            }

            return name;
        }

        internal void CacheNavigationData()
        {
            CacheEntrancesPositions();
        }

        /// <summary>
        /// Fills _entrances and _driveways together. For each raw entrance, the walk-in point is
        /// snapped onto the navigation graph and the driveway is the nearest road point.
        /// AdjustParkingPoint pulls that point in when it is farther than the configured parking
        /// distance. A building with no entrances gets a single pair built from the midpoint of its
        /// longest foundation edge.
        /// </summary>
        private void CacheEntrancesPositions()
        {
            var entrancesCount = RawBuilding.Entrances.Count;

            if (entrancesCount > 0)
            {
                _entrances = new Vector3[entrancesCount];
                _driveways = new Vector3[entrancesCount];

                for (var i = 0; i < entrancesCount; i++)
                {
                    var entrance = RawBuilding.Entrances[i];

                    var entrancePosition = entrance.Position;
                    var nearestRoad = entrance.GetNearestRoadPoint();
                    var validEntrancePosition = FindValidEntrancePosition(entrancePosition, nearestRoad);
                    _entrances[i] = validEntrancePosition;
                    _driveways[i] = nearestRoad;
                    if (Vector3.Distance(entrance.Position, _driveways[i]) > _adaptConfig.ParkingPointMaxDistance)
                    {
                        _driveways[i] = AdjustParkingPoint(_driveways[i], entrance.Position);
                    }
                }
            }
            else
            {
                Vector3 midPointOfLongestEdge = RawBuilding.Data.UnitySpacePosition.FoundationPolygon.GetLongestEdge().GetPoint(0.5f).ToVector3XZ();
                Vector3 nearestRoadPoint = PathfindingUtils.GetNearestRoadNodePosition(midPointOfLongestEdge);

                if (Vector3.Distance(midPointOfLongestEdge, nearestRoadPoint) > _adaptConfig.ParkingPointMaxDistance)
                {
                    nearestRoadPoint = AdjustParkingPoint(nearestRoadPoint, midPointOfLongestEdge);
                }

                _driveways = new[] {nearestRoadPoint};
                Vector3 validEntrancePosition = FindValidEntrancePosition(midPointOfLongestEdge, _driveways[0]);

                _entrances = new[] {validEntrancePosition};
            }
        }

        /// <summary>
        /// Snaps origin to the closest point on its nearest graph node, or returns origin unchanged
        /// when no node is found.
        /// </summary>
        private Vector3 FindValidEntrancePosition(Vector3 origin, Vector3 nearestRoad)
        {
            return PathfindingUtils.GetNearest(origin).node?.ClosestPointOnNode(origin) ?? origin;
        }

        public void UpdateExtraAdaptationIconProgress(float virtualProgress)
        {
            if (structureIcon != null)
            {
                structureIcon.SetHpBarFillAmount(virtualProgress);
            }
        }

        /// <summary>
        /// Removes the three handlers added in InitializeEnterExitStrategy. The scavenge handler
        /// uses TryUnsubscribeId because TryInitializeScavengeWork may already have removed itself.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            DestroyPois();

            _signalBus?.UnsubscribeId<EnteredEnterableSignal>(this, OnEntered);
            _signalBus?.TryUnsubscribeId<EnteredEnterableSignal>(this, TryInitializeScavengeWork);
            _signalBus?.UnsubscribeId<ExitedEnterableSignal>(this, OnExited);
        }

        /// <summary>
        /// Returns at once when the raw building is not created. The point of interest icons are
        /// cleared and the static destroy event runs while the raw building still exists. After
        /// that it is destroyed, the state changes to stateType, and the building leaves the map
        /// data.
        /// </summary>
        public void Destroy(StructureStateType stateType)
        {
            if (!RawBuilding.IsCreated)
            {
                return;
            }

            DestroyPois();
            OnDestroyAction?.Invoke(this);
            RawBuilding.Destroy();
            StateMachine.ChangeTo(stateType);
            RemoveFromMapData();
        }

        public void RemoveFromMapData()
        {
            RawBuilding.RemoveFromMapData(_signalBus);
        }

        /// <summary>
        /// Cancelled construction returns the building to Abandoned before the base class deletes
        /// the work.
        /// </summary>
        protected internal override void DeleteBuildWork(WorkBase workBase)
        {
            StateMachine.ChangeTo(StructureStateType.Abandoned);
            base.DeleteBuildWork(workBase);
        }

        /// <summary>
        /// Reverses InitializeDeadaptationWork: it unhooks progress, reports the cancel and clears
        /// the property. DeadaptationWork must be set when this is called.
        /// </summary>
        public void DeleteDeadaptationWork(WorkBase workBase)
        {
            DeadaptationWork.OnProgressUpdated -= HandleDeadaptationProgressUpdated;
            InvokeStructureWorkCanceled(workBase);
            DeadaptationWork = null;
        }

        protected override void StartDeconstruction()
        {
            base.StartDeconstruction();
            BuildingDestruction.StartDeconstruction();
        }

        /// <summary>
        /// Lazy sequence: the worker's random picks a valid wall, and one random point along that
        /// wall is yielded. With no valid wall, every entrance is yielded instead. Nothing runs
        /// until the caller enumerates the sequence.
        /// </summary>
        public override IEnumerable<Vector3> GetWorkPositions(Character worker)
        {
            Random random = worker.GetRandom();
            Wall wall = WallsHandler.GetRandomValidWall(random);

            if (wall == null)
            {
                foreach (Vector3 entrance in GetEntrances())
                {
                    yield return entrance;
                }
            }

            else
            {
                yield return wall.Segment.GetPoint(random.NextFloat()).ToVector3XZ();
            }
        }


        /// <summary>
        /// Construction progress drives both the icon bar and the partial building handler.
        /// </summary>
        protected internal override void SetConstructionProgress(float progress)
        {
            base.SetConstructionProgress(progress);

            if (structureIcon != null)
            {
                structureIcon.SetHpBarFillAmount(progress);
            }

            PartialBuildingHandler.UpdatePartialValue(progress);
        }

        /// <summary>
        /// Progress is passed to the base construction setter, while the icon bar shows current
        /// health rather than the progress value.
        /// </summary>
        protected internal override void SetRepairProgress(float progress)
        {
            base.SetConstructionProgress(progress);
            if (structureIcon != null)
            {
                structureIcon.SetHpBarFillAmount(Health.GetHealthAmount01());
            }
        }

        /// <summary>
        /// The bar shows deconstruction progress, and the destruction helper receives the same
        /// value.
        /// </summary>
        protected internal override void SetDeconstructionProgress(float progress)
        {
            if (structureIcon != null)
            {
                structureIcon.SetHpBarFillAmount(progress);
            }

            BuildingDestruction.SetDeconstructionProgress(progress);
        }

        /// <summary>
        /// Primary and secondary releases pass opposite click conditions, so for a given
        /// IsMoveSquadByRMB setting exactly one button reaches a positive click.
        /// </summary>
        public override void OnReleasedPrimaryICursor(ICursor cursor)
        {
            if (IsSelectingBlocked) return;
            OnClicked(
                cursor,
                clickCondition: !SquadMoverInput.IsMoveSquadByRMB);
        }

        public override void OnReleasedSecondaryICursor(ICursor cursor)
        {
            if (IsSelectingBlocked) return;
            OnClicked(
                cursor,
                clickCondition: SquadMoverInput.IsMoveSquadByRMB);
        }

        /// <summary>
        /// Moves every crate from the drop container into the resource container. The crate count
        /// is read once up front, and failed removals are skipped.
        /// </summary>
        public void AddCratesFromDropContainer()
        {
            if (DropResourcesContainer == null)
            {
                return;
            }

            var amountOfCrates = DropResourcesContainer.GetCratesCount();

            for (int i = 0; i < amountOfCrates; i++)
            {
                if (!DropResourcesContainer.RemoveCrate(out var crate))
                {
                    continue;
                }

                AddResourceToBuilding(crate.ResourceID, crate.Quantity);
            }
        }
        
        /// <summary>
        /// Clicks are ignored once BuildingDestruction reports WasStartDestructionDemolishBurn.
        /// </summary>
        protected override void OnClicked<T>(T cursor, bool clickCondition = false)
        {
            if (BuildingDestruction != null && BuildingDestruction.WasStartDestructionDemolishBurn())
            {
                Debug.Log("block cliking if buildingDestruction.CanClick==false");
                return;
            }

            base.OnClicked(cursor, clickCondition);
        }

        /// <summary>
        /// Acts only for a squad cursor on an interactable building: the selected squads are sent
        /// here and the glow fades.
        /// </summary>
        protected override void HandlePositiveClickResult<T>(T cursor)
        {
            if (cursor is SquadCursor squadCursor && Draft.IsInteractable)
            {
                squadCursor.SquadsController.MoveSelected(this);

                BuildingMaterialChanger.MakeGlowFade();
            }
        }

        /// <summary>
        /// Guarded by CanAdapt. The draft is set through Initialize before the state switch,
        /// because construction costs and times read Draft.
        /// </summary>
        public void StartAdapt(PlaceableObjectDraft placeableObjectDraft)
        {
            if (!CanAdapt)
            {
                return;
            }

            Initialize(placeableObjectDraft);
            StateMachine.ChangeTo(StructureStateType.Constructing);
        }
        
       

        public void StartExtraAdapt()
        {
            if (!CanExtraAdapt)
            {
                return;
            }

            StateMachine.ChangeTo(StructureStateType.ExtraAdapting);
        }

        public void StartDeadaptation()
        {
            if (!CanDeadapt)
            {
                return;
            }

            StateMachine.ChangeTo(StructureStateType.Deadaptation);
        }

        public void PrintStartAdaptationLog(bool partialAdapt)
        {
            var type = partialAdapt ? "Partial" : "Full";
            PrintLogWithStructureAction($"{type} adaptation started");
        }

        public Vector3[] GetEntrances()
        {
            return _entrances;
        }

        public Vector3 GetClosestEntrance(Vector3 pos)
        {
            return _entrances.GetClosest(pos);
        }

        /// <summary>
        /// Returns the first driveway that is not exactly Vector3.zero, which counts as unset. When
        /// every driveway is zero, the base parking point is returned.
        /// </summary>
        public Vector3 GetDrivewayEndPosition()
        {
            for (int i = 0; i < _driveways.Length; i++)
            {
                if (_driveways[i] != Vector3.zero)
                {
                    return _driveways[i];
                }
            }
            return _vehicleParkingPoint;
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
        /// An active HQ always counts as a stockroom.
        /// </summary>
        [EventMethod("IsStockroom")]
        public override bool IsStockroom()
        {
            if (IsHq)
            {
                return true;
            }
            return base.IsStockroom();
        }

        public int MarkedAsLairCount { get; set; }

        /// <summary>
        /// Worker counts scale with the capped volume and the partial difference, are truncated,
        /// and are kept at least 1. Example: 2 max workers, volume 750 and difference 1 give 15.
        /// Volume 30 gives 0.6, which truncates to 0 and is raised to 1.
        /// </summary>
        public override int CountMaxWorkersFromDraft()
        {
            return Mathf.Max((int)(Draft.MaxBuildingWorkers * _volume / 100 * _partialBuildingHandler.ActualDiffPartialValue), 1);
        }

        public int CountMaxDeadaptWorkersFromDraft()
        {
            return Mathf.Max((int)(Draft.MaxDeadaptationWorkers * _volume / 100 * _partialBuildingHandler.ActualDiffPartialValue), 1);
        }

        public override int CountMaxRepairWorkersFromDraft()
        {
            return Mathf.Max((int)(Draft.MaxRepairWorkers * _volume / 100 * _partialBuildingHandler.ActualDiffPartialValue), 1);
        }

        /// <summary>
        /// Finishes an adaptation instantly. The partial target and current values and the material
        /// adaptation value are set before Initialize and the Constructing state, so the finished
        /// building starts at partialValue (default 1, a full adaptation). An HQ draft, matched
        /// case-insensitively, first recomputes the volume with the HQ minimum.
        /// </summary>
        public void AdaptImmediately(PlaceableObjectDraft placeableObjectDraft,
            AdaptationStyle adaptationStyle = AdaptationStyle.Vertical,
            float partialValue = 1)
        {
            if (!CanAdapt)
            {
                return;
            }

            if (placeableObjectDraft.Id.Equals("bld_hq",
                    StringComparison.OrdinalIgnoreCase))
            {
                UpdateHqVolumeIfNeed(partialValue);
            }
            
            BuildingMaterialChanger.SetAdaptationStyle(adaptationStyle);
            BuildingMaterialChanger.SetShowingAdaptationProgress(true);
            BuildingMaterialChanger.SetAdaptationValue(partialValue);
            PartialBuildingHandler.SetTargetValue(partialValue);
            PartialBuildingHandler.SetCurrentPartialValue(partialValue);
            Initialize(placeableObjectDraft);
            StateMachine.ChangeTo(StructureStateType.Constructing);
            BuildImmediately();
        }

        /// <summary>
        /// Re-derives the volume from the raw building: first capped by the config maximum, then
        /// raised to the HQ minimum. Example: raw volume 300 with minimum 500 gives 500. The floor
        /// is applied after the cap, so it wins when the minimum exceeds the cap. Storage capacity
        /// is then refreshed to match.
        /// </summary>
        private void UpdateHqVolumeIfNeed(float partialValue)
        {
            _volume = Mathf.Min(RawBuilding.GetVolume(), _adaptConfig.BuildingsMaxVolume);
            _volume = _volume < _firstHqConfig.MinVolume ? _firstHqConfig.MinVolume : _volume;
            UpdateStorage(partialValue);
        }
        
        /// <summary>
        /// Only a finished building's icon shows health, and structureIcon must exist at that
        /// point.
        /// </summary>
        protected override void OnHealthUpdated()
        {
            if (IsDone)
            {
                structureIcon.SetHpBarFillAmount(Health.GetHealthAmount01());
            }
            base.OnHealthUpdated();
        }

        /// <summary>
        /// Ruins the building and resets the decoration fill and construction flags to 0.
        /// </summary>
        public override void DestroyStructure()
        {
            MakeRuin();
            SetBuildingElementsStyle( false, false );
        }

        public void MakeRuin()
        {
            StateMachine.ChangeTo(StructureStateType.Ruined);
        }

        /// <summary>
        /// Adds freshly generated crates plus the given ones while scavenging is absent or not
        /// done. When ScavengeWork already exists, InitializeScavengeWork returns at once and does
        /// not rebuild it.
        /// </summary>
        public void AddResourcesToBuilding(List<ResourceCrate> resources)
        {
            if (ScavengeWork?.IsDone != true)
            {
                _resourcesToFind.AddRange(GenerateResourceToFind());
                _resourcesToFind.AddRange(resources);
                InitializeScavengeWork(this._resourcesToFind);
            }
        }

        /// <summary>
        /// Each quantity is the per-volume value times the capped volume, rounded up. Example: 0.02
        /// × 750 = 15.
        /// </summary>
        public override IEnumerable<KeyValuePair<GameResources.ResourceID, float>> GetPossibleDeconstructionProfit()
        {
            foreach (InGameResources.ResourceQuantity resource in DeconstructionResources)
            {
                float quantity = Mathf.CeilToInt(resource.value * _volume);

                yield return new KeyValuePair<GameResources.ResourceID, float>(resource.resourceType, quantity);
            }
        }

        /// <summary>
        /// Per-resource profit is rounded and scaled by the current partial value, so a
        /// half-adapted building yields about half the profit.
        /// </summary>
        public IEnumerable<KeyValuePair<GameResources.ResourceID, float>> GetPossibleDeadaptationProfit()
        {
            foreach (var resourcePair in Draft.DeadaptationProfit)
            {
                var quantity = Mathf.RoundToInt(resourcePair.Value *
                    RawBuilding.GetVolumePerHundredMeter(_volume) *
                    PartialBuildingHandler.CurrentPartialValue);
                
                yield return new KeyValuePair<GameResources.ResourceID, float>(resourcePair.Key.ResourceType, quantity);
            }
        }

        public int GetGroupsInsideCount()
        {
            return _groupsInside.Count;
        }

        /// <summary>
        /// Counts the groups inside, minus one when excludedGroup is among them.
        /// </summary>
        public int GetGroupsInsideCount(Group excludedGroup)
        {
            int count = _groupsInside.Count;
            if (_groupsInside.Contains(excludedGroup))
            {
                count--;
            }
            
            return count;
        }

        /// <summary>
        /// Check if we have <paramref name="amount"/> LIVING characters inside the building
        /// </summary>
        public bool HasEnoughLivingCitizensInside(int amount)
        {
            int counter = 0;
            foreach (Character inhabitant in _livingCitizens)
            {
                if (inhabitant.HouseData.IsInsideHouse())
                {
                    counter++;

                    // Returns as soon as amount residents are found inside. An amount of 0 or less
                    // never matches, because the check follows the increment, so the method
                    // returns false.
                    if (counter == amount)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Fires OnCitizensListChange. List.Add accepts duplicates, so adding the same character
        /// twice lists it twice.
        /// </summary>
        public void AssignBuildingAsHouse(Character character)
        {
            _livingCitizens.Add(character);
            OnCitizensListChange?.Invoke(this);
        }

        public void RemoveCharacterFromHouse(Character character)
        {
            _livingCitizens.Remove(character);
            OnCitizensListChange?.Invoke(this);
        }

        /// <summary>
        /// Sums the values per resource and joins "id xvalue" pairs with no separator between them.
        /// An empty container gives an empty string.
        /// </summary>
        public string GetResourcesInfo()
        {
            string resourcesInfo = string.Empty;
            Dictionary<GameResources.ResourceID, float> merged = new Dictionary<GameResources.ResourceID, float>();

            foreach (KeyValuePair<GameResources.ResourceID, float> kvp in ResourcesContainer.Resources)
            {
                if (!merged.ContainsKey(kvp.Key))
                {
                    merged.Add(kvp.Key, kvp.Value);
                }
                else
                {
                    merged[kvp.Key] += kvp.Value;
                }
            }

            foreach (KeyValuePair<GameResources.ResourceID, float> keyValuePair in merged)
            {
                resourcesInfo += $"{keyValuePair.Key} x{keyValuePair.Value}";
            }

            return resourcesInfo;
        }

        /// <summary>
        /// Declares this building's entered and exited signals on the bus before subscribing to
        /// them. Entry has two handlers: OnEntered for bookkeeping, and TryInitializeScavengeWork,
        /// which removes itself once it creates scavenging.
        /// </summary>
        private void InitializeEnterExitStrategy(CoroutineRunner coroutineRunner)
        {
            _enterExitStrategy = new DelayedExitStrategy(this, coroutineRunner);
            _signalBus.DeclareSignal<EnteredEnterableSignal>(this);
            _signalBus.DeclareSignal<ExitedEnterableSignal>(this);
            _signalBus.SubscribeId<EnteredEnterableSignal>(this, OnEntered);
            _signalBus.SubscribeId<EnteredEnterableSignal>(this, TryInitializeScavengeWork);
            _signalBus.SubscribeId<ExitedEnterableSignal>(this, OnExited);
        }

        /// <summary>
        /// Signals arrive through the id subscription, and the Enterable check drops any signal
        /// meant for another building.
        /// </summary>
        private void OnEntered(EnteredEnterableSignal signal)
        {
            if (signal.Enterable != this)
            {
                return;
            }

            OnEntered(signal.Character);
        }

        /// <summary>
        /// Counts the soldiers already inside whose group is not inactive, before the newcomer is
        /// added. The abandoned-building event therefore fires only for a soldier who arrives when
        /// no active soldier was present and scavenging is not finished. Each inside soldier is
        /// cast to Character.
        /// </summary>
        private void OnEntered(ICharacter character)
        {
            int soldiersInsideCount = 0;
            foreach (ICharacter insideCharacter in _charactersInside)
            {
                if (insideCharacter.IsSoldier &&
                    ((Character) insideCharacter).Group.StateMachine.CurrentState is not InactiveState)
                {
                    soldiersInsideCount++;
                }
            }

            AddCharacterToInside(character);

            if (soldiersInsideCount == 0 && character.IsSoldier && !IsScavenged())
            {
                OnSquadEnterAbandonedBuilding?.Invoke(this);
            }
        }

        private void AddCharacterToInside(ICharacter character)
        {
            _charactersInside.Add(character);
            _signalBus.Fire(new CharacterInsideUpdatedSignal(this));

            // ShowHiddenGroups runs before the newcomer's group is added, so a group entering for
            // the first time is not among those revealed.
            ShowHiddenGroups(character as Character);

            // HashSet.Add returns false for a group already inside, so only that group's first
            // member raises the event and adds a billboard.
            if (character.IGroup != null && _groupsInside.Add(character.IGroup))
            {
                OnGroupsInsideListChanged?.Invoke();
                _buildingBillboardsHandler.Add(character.IGroup.Pointer.Billboard);
            }

            InvokeRefreshUI();
        }

        private void OnExited(ExitedEnterableSignal signal)
        {
            if (signal.Enterable != this)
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

        private void RemoveCharacterFromInside(ICharacter character)
        {
            _charactersInside.Remove(character);
            _signalBus.Fire(new CharacterInsideUpdatedSignal(this));
            // The group stays listed while IsInsideEnterable still reports it inside, and is
            // removed only once that check turns false.
            if (character.IGroup != null && !character.IGroup.IsInsideEnterable())
            {
                RemoveGroupFromInside(character.IGroup);
            }

            InvokeRefreshUI();
        }

        public void RemoveGroupFromInside(IGroup group)
        {
            if (_groupsInside.Remove(group))
            {
                OnGroupsInsideListChanged?.Invoke();
                // The billboard stack is deleted when the last group leaves.
                _buildingBillboardsHandler.Remove(
                    group.Pointer.Billboard,
                    deleteStack: _groupsInside.Count == 0);
            }
        }

        /// <summary>
        /// Only a character in a player group can start scavenging; a null group also fails the
        /// pattern. If the provider returns null, the handler stays subscribed and tries again on
        /// the next entry. Otherwise it unsubscribes, so scavenging is set up only once.
        /// </summary>
        private void TryInitializeScavengeWork(EnteredEnterableSignal signal)
        {
            if (signal.Character.IGroup is not { Fraction: Fraction.Player })
            {
                return;
            }

            var generatedResources = GenerateResourceToFind();

            if (generatedResources is null)
            {
                return;
            }

            InitializeScavengeWork(generatedResources);
            _signalBus.UnsubscribeId<EnteredEnterableSignal>(this, TryInitializeScavengeWork);
        }

        /// <summary>
        /// Creates the scavenge work with generated crates or with none, then ends it at once. If a
        /// work already existed, that existing work is the one ended.
        /// </summary>
        public void InitializeAndEndScavengeWork(bool generateResources = true)
        {
            InitializeScavengeWork(
                generateResources
                    ? GenerateResourceToFind()
                    : new List<ResourceCrate>());

            if (!ScavengeWork.IsDone)
            {
                ScavengeWork.EndImminently();
            }
        }

       
        private List<ResourceCrate> GenerateResourceToFind()
        {
            return _resourcesToFindProvider.Get(this);
        }

        /// <summary>
        /// Extra adaptation covers the gap between the target and the current partial value.
        /// Example: target 1 and current 0.6 leave 0.4, which is priced and timed as that fraction.
        /// Resource container updates refresh the UI and the work's resources until
        /// DeleteExtraAdaptWork removes the three subscriptions.
        /// </summary>
        public void InitializeExtraAdaptingWork(StockroomsController stockroomsController)
        {
            float extraAdaptValue = PartialBuildingHandler.TargetValue - PartialBuildingHandler.CurrentPartialValue;
            ExtraAdaptationWork = new ExtraAdaptationWork(this, GetExtraAdaptCost(extraAdaptValue), GetTimeToExtraAdapt(extraAdaptValue), stockroomsController, _signalBus);
            ExtraAdaptationWork.OnDone += OnExtraAdaptingDone;
            ExtraAdaptationWork.OnDeleted += DeleteExtraAdaptWork;
            this.ResourcesContainer.OnResourcesUpdated += OnExtraAdaptationResourcesUpdated;
            CurrentWork = ExtraAdaptationWork;
        }

        public void InitializeDeadaptationWork(DeadaptationWork deadaptationWork)
        {
            DeadaptationWork = deadaptationWork;
            DeadaptationWork.OnProgressUpdated += HandleDeadaptationProgressUpdated;
            CurrentWork = DeadaptationWork;
        }
        
        /// <summary>
        /// Undoes the subscriptions made in InitializeExtraAdaptingWork and returns the building to
        /// Completed.
        /// </summary>
        private void DeleteExtraAdaptWork(WorkBase workBase)
        {
            ExtraAdaptationWork.OnDone -= OnExtraAdaptingDone;
            ExtraAdaptationWork.OnDeleted -= DeleteExtraAdaptWork;
            this.ResourcesContainer.OnResourcesUpdated -= OnExtraAdaptationResourcesUpdated;
            CurrentWork = null;
            StateMachine.ChangeTo(StructureStateType.Completed);
        }

        /// <summary>
        /// Debug helper that scavenges instantly and logs every positive resource amount.
        /// </summary>
        private void ScavengeInstantlyTest()
        {
            InitializeAndEndScavengeWork(generateResources: true);

            Debug.Log($"Resources of {this.name}:");

            foreach (KeyValuePair<GameResources.ResourceID, float> resourceContainer in this.ResourcesContainer.Resources)
            {
                if (resourceContainer.Value > 0)
                {
                    Debug.Log(message: $"{resourceContainer.Key} -- {resourceContainer.Value}\n");
                }
            }
        }
        
        /// <summary>
        /// Runs once; later calls return at once. The crates feed a ScavengeWork sized by
        /// GetSpaceToScavenge. Found crates go into the container and fire the static found event,
        /// progress changes refresh the UI, and finishing fires OnScavenged.
        /// </summary>
        public void InitializeScavengeWork(List<ResourceCrate> resourcesToFind)
        {
            if (ScavengeWork != null) //No need to initialize it several times
            {
                return;
            }
            
            _isScavengingInitialized = true;
            // The crates are shuffled so their order of discovery is random.
            _resourcesToFind = resourcesToFind.Shuffle();
            Debug.Log($"AddResourcesToBuilding: {_resourcesToFind.Count}");
            // The null-conditional makes a null list count as having no resources.
            HadResourcesToFind = _resourcesToFind?.Count > 0;

            float spaceToScavenge = GetSpaceToScavenge();
            ScavengeWork = new ScavengeWork(spaceToScavenge, _resourcesToFind);
            ScavengeWork.OnResourceCrateFound += OnResourceFoundInside;
            ScavengeWork.OnProgressChange += progress => InvokeRefreshUI();
            ScavengeWork.OnFinish += OnScavengeFinished;
        }
        
        /// <summary>
        /// Example: volume 1200 gives 12 times the configured space per hundred cubic metres.
        /// </summary>
        private float GetSpaceToScavenge()
        {
            return _volume / 100 * _economyConfig.SpaceToScavengePerHundredCubicMeter;
        }

        private void OnResourceFoundInside(ResourceCrate resourceCrate)
        {
            Debug.Log($"Resource found {resourceCrate.ResourceID}");
            AddResourceToBuilding(resourceCrate.ResourceID, resourceCrate.Quantity);
            OnResourceFoundInBuilding?.Invoke(this, resourceCrate);
        }

        private void OnScavengeFinished()
        {
            PrintLogWithStructureAction("Scavenged building");
            OnScavenged?.Invoke(this);
        }

        /// <summary>
        /// Maps deadaptation progress onto the material fill, lowering it from 1 by up to the
        /// current partial value. Example: partial 0.6 at progress 0.5 gives 1 − 0.3 = 0.7.
        /// </summary>
        private void HandleDeadaptationProgressUpdated(float progress)
        {
            float reversedProgress = 1f - Mathf.Lerp(0f, PartialBuildingHandler.CurrentPartialValue, progress);
            BuildingMaterialChanger.SetAdaptationValue(reversedProgress);
        }
        
        /// <summary>
        /// A crate that does not fit is force-added with a warning, so found resources are never
        /// dropped.
        /// </summary>
        public void AddResourceToBuilding(GameResources.ResourceID resource, float amount)
        {
            if (!ResourcesContainer.AddResource(resource, amount))
            {
                ResourcesContainer.ForceAddResource(resource, amount);
                Debug.LogWarning($"Found Resource in building, but building don't have space for it in ResourceContainer");
            }
        }

        protected override void HandleStructureResourceUpdated()
        {
            base.HandleStructureResourceUpdated();
            RefreshAllResourceIcons();
        }

        /// <summary>
        /// While the building is not Abandoned, every resource icon is destroyed. While it is
        /// Abandoned, one icon per container entry is added or refreshed.
        /// </summary>
        public void RefreshAllResourceIcons()
        {
            if (StateMachine.IsAbandoned == false)
            {
                if (_resourceIcons.Count == 0)
                {
                    return;
                }

                foreach (ResourceIcon resourceIcon in _resourceIcons.Values)
                {
                    Destroy(resourceIcon.gameObject);
                }

                _resourceIcons.Clear();
            }
            else
            {
                foreach (var keyValuePair in ResourcesContainer.Resources)
                {
                    AddOrRefreshResourceIcon(keyValuePair.Key, keyValuePair.Value);
                }
            }
        }
        
        /// <summary>
        /// Creates a roof icon when the container holds the resource and none exists yet, refreshes
        /// an existing one, and destroys the icon once the resource is gone.
        /// </summary>
        private void AddOrRefreshResourceIcon(GameResources.ResourceID resource, float amount)
        {
            if (ResourcesContainer.HasResource(resource))
            {
                if(!_resourceIcons.ContainsKey(resource))
                {
                    ResourceIcon newIcon = _resourceIconsFactory.Create(resource, amount, RoofCenterPosition, transform);
                    newIcon.SetContainer(ResourcesContainer);
                    _resourceIcons.Add(resource, newIcon);
                }
                else
                {
                    _resourceIcons[resource].Refresh();
                }

                return;
            }
            
            if (_resourceIcons.ContainsKey(resource))
            {
                ResourceIcon toRemove = _resourceIcons[resource];
                _resourceIcons.Remove(resource);
                Destroy(toRemove.gameObject);
            }
        }

        /// <summary>
        /// The flag is checked first because ScavengeWork is null until it is initialised.
        /// </summary>
        public bool IsScavenged()
        {
            return _isScavengingInitialized && ScavengeWork.IsDone;
        }
        
        public bool IsDestroyed()
        {
            return BuildingDestruction != null && BuildingDestruction.WasStartDestructionDemolishBurn();
        }

        /// <summary>
        /// Returns 0 before scavenging exists, 1 once it is done, and the work's own progress in
        /// between.
        /// </summary>
        public float GetScavengeProgress()
        {
            if (IsScavenged())
            {
                return 1;
            }

            return !_isScavengingInitialized ? 0 : ScavengeWork.GetProgress();
        }

        /// <summary>
        /// ScavengeWork must exist; CanScavenge is the check for that and the other conditions.
        /// </summary>
        public void Scavenge(Character character)
        {
            ScavengeWork.Execute(character);
            OnScavengeProgressUpdate?.Invoke(this);
        }

        /// <summary>
        /// Only Abandoned buildings give up resources.
        /// </summary>
        public bool HasResourceToTake()
        {
            if (StateMachine.CurrentState.StateType != StructureStateType.Abandoned)
            {
                return false;
            }

            return ResourcesContainer.HasResources;
        }

        /// <summary>
        /// Unless couldBeAdopted is true, the answer is false whatever the container holds.
        /// </summary>
        public bool HasResource(GameResources.ResourceID resourceID, bool couldBeAdopted = false)
        {
            if (couldBeAdopted == false)
            {
                return false;
            }

            return ResourcesContainer.HasResource(resourceID);
        }

        private void OnExtraAdaptationResourcesUpdated()
        {
            InvokeRefreshUI();
            ExtraAdaptationWork.ForceResourcesUpdate();
        }

        /// <summary>
        /// Returns the building to Completed. If the in-progress panel is showing this very work,
        /// the panel is swapped for the proper one.
        /// </summary>
        private void OnExtraAdaptingDone(WorkBase workBase)
        {
            StateMachine.ChangeTo(StructureStateType.Completed);
            if (InfoPanelController.CurrentDisplayedPanel is StructureInProgressPanelInfo adaptationPanelInfo &&
                adaptationPanelInfo.GetCurrentDisplayedWork() == ExtraAdaptationWork)
            {
                ShowProperInfoPanel();
            }

            PrintLogWithStructureAction("ExtraAdaptation completed");
        }

        /// <summary>
        /// True as soon as any weapon resource type is in the container; HasGear does the same for
        /// gear types.
        /// </summary>
        public bool HasWeapon()
        {
            foreach ( GameResources.ResourceID resID in ResourcesDataContainer.Instance.WeaponsData.Keys )
            {
                if ( ResourcesContainer.HasResource( resID ) )
                {
                    return true;
                }
            }

            return false;
        }

        public bool HasGear()
        {
            foreach ( GameResources.ResourceID resID in ResourcesDataContainer.Instance.GearsData.Keys )
            {
                if ( ResourcesContainer.HasResource( resID ) )
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Takes one automatically pickable crate from an Abandoned building. A default resource id
        /// means nothing can be picked, and a failed removal also returns false with a null crate.
        /// </summary>
        public bool TryTakeResourceCrate(out ResourceCrate resourceCrate)
        {
            resourceCrate = null;
            if (!HasResourceToTake())
            {
                return false;
            }

            GameResources.ResourceID
                resourceID = ResourcesContainer.GetResourceIDThatCanBePickedAutomatically();
            if (resourceID == default)
            {
                return false;
            }

            if (!ResourcesContainer.RemoveCrate(resourceID, out ResourceCrate takenCrate))
            {
                return false;
            }

            Debug.Log($"Resource removed from building {takenCrate.ResourceID}");
            resourceCrate = takenCrate;
            return true;
        }

        /// <summary>
        /// Picks one random entrance and fills the list with count copies of it; _entrances must
        /// already be cached.
        /// </summary>
        public override void GetAttackPoints(ref Random random, int count, List<Vector3> result)
        {
            result.Clear();
            Vector3 point = _entrances.GetRandom();

            for (int i = 0; i < count; i++)
            {
                result.Add(point);
            }
        }

        /// <summary>
        /// Casts up to 20 units along dir and succeeds only if the first hit on the building, wall
        /// or gate layers is this building's own collider. The point is pushed 0.8 out along the
        /// surface normal, and climbing attackers get a random height up to AttackHeight. random is
        /// a struct passed by value, so draws here do not advance the caller's generator.
        /// </summary>
        public bool TryGetAttackPoint(Vector3 from, Vector3 dir, Random random, bool climb, out RaycastHit attackPoint)
        {
            attackPoint = default;
            if (Physics.Raycast(from, dir, out RaycastHit rayHit, 20f, _collidingObjectsMask) &&
                rayHit.collider == _collider)
                {
                    rayHit.point += rayHit.normal * 0.8f;

                    if (climb)
                    {
                        rayHit.point =
                            rayHit.point.SetY(random.NextFloat(0, AttackHeight > 20f ? 20f : AttackHeight));
                    }

                    attackPoint = rayHit;
                    return true;
                }

            return false;
        }

        /// <summary>
        /// An HQ draft always accepts citizens. Other buildings compare their residents with a
        /// capacity derived from the capped volume and the current partial value.
        /// </summary>
        public bool HasSpaceForCitizen()
        {
            if (Draft.IsHq)
            {
                return true;
            }

            return _livingCitizens.Count < this.GetCitizensCapacity();
        }

        public int GetCitizensCapacity()
        {
            return Draft.GetLivingCapacity( _volume, this.PartialBuildingHandler.CurrentPartialValue );
        }

        /// <summary>
        /// Requires scavenging to be set up, the Abandoned state, and no hostile group inside,
        /// visible or hidden.
        /// </summary>
        public bool CanScavenge()
        {
            if (!_isScavengingInitialized)
            {
                return false;
            }

            if (StateMachine.CurrentState.StateType != StructureStateType.Abandoned)
            {
                return false;
            }

            if (ArePlayerEnemiesInside(false))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Hostility is looked up per group fraction through the affiliation provider. With
        /// checkVisibility, hidden hostile groups are skipped. Each group inside is cast to Group.
        /// </summary>
        public bool ArePlayerEnemiesInside(bool checkVisibility)
        {
            foreach (Group groupInside in _groupsInside)
            {
                Affiliation affiliation = _playerAffiliationProvider.Get(groupInside.Fraction);

                if (affiliation == Affiliation.Hostile)
                {
                    if (checkVisibility)
                    {
                        if (!groupInside.IsVisible())
                        {
                            continue;
                        }

                        return true;
                    }
                    else
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// This scan and the two below return on the first matching group; with nobody inside they
        /// return false.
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

        public bool AreHiddenGroupsInside()
        {
            foreach (IGroup group in _groupsInside)
            {
                if (!group.IsVisible())
                {
                    return true;
                }
            }

            return false;
        }

        public bool AreVisibleInfectedInside()
        {
            foreach (IGroup group in _groupsInside)
            {
                if (group.Fraction == Fraction.Infected && group.IsVisible())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only a worker or a character in a player group reveals groups. Each hidden infected
        /// group triggers a worker radio call or the discoverer's group reaction. Every group
        /// inside is then shown, hidden or not.
        /// </summary>
        public void ShowHiddenGroups(Character discoveredBy)
        {
            if (!discoveredBy.IsWorker && (discoveredBy.Group == null || discoveredBy.Group.Fraction != Fraction.Player))
            {
                return;
            }

            foreach (IGroup group in _groupsInside)
            {
                if (!group.IsVisible())
                {                    
                    if (group.Fraction == Fraction.Infected)
                    {
                        if (discoveredBy.IsWorker)
                        {
                            _workersRadio.SayWorkerScavengingInfected( Position );
                        }
                        else
                        {
                            discoveredBy.Group.ReactToGroupSpotted(group);
                        }
                    }                    
                }
                group.Show();
            }
        }

        public void ShowHiddenGroups()
        {
            foreach (IGroup group in _groupsInside)
            {
                group.Show();
            }
        }

        /// <summary>
        /// Each entry inside is cast to Character.
        /// </summary>
        public bool ArePlayerCharacterInside()
        {
            foreach (Character character in CharactersInside)
            {
                if (character.IsWorker || character.IsSoldier)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Shots start from the building's position raised to its raw height.
        /// </summary>
        public Vector3 GetShotOrigin()
        {
            return transform.position.SetY(RawBuilding.Height);
        }

        public void FightOccuredInside()
        {
            _lastFightInBuildingTime = TimeController.GameplayTime;
        }

        /// <summary>
        /// Example: a fight at time 100, checked at 100.5 with second 1, gives 0.5 &lt; 1, so true.
        /// </summary>
        public bool DoseFightOccuredInsideIn(float second)
        {
            return TimeController.GameplayTime - _lastFightInBuildingTime < second;
        }

        public bool HasSpace()
        {
            return ResourcesContainer.HasFreeSpaceForCrate;
        }

        /// <summary>
        /// Icons are wanted only for interactable buildings that are neither scavenged nor
        /// destroyed.
        /// </summary>
        public bool ShouldCreatePoi()
        {
            return IsInteractable && !IsScavenged() && !IsDestroyed();
        }

        public void CreatePoiIcon()
        {
            SetPoiIconContainer(_poiIconFactory.Create(this));
        }

        public void SetPoiIconContainer(PoisIconContainer container)
        {
            _poisIconContainer = container;
        }

        /// <summary>
        /// Data is added only while an icon container exists.
        /// </summary>
        public void AddPoiData(PoiData data, GameplayPoiGroup poiGroup)
        {
            if (_poisIconContainer == null)
            {
                return;
            }

            PointsOfInterest.Add(data);
            _poisIconContainer.OnIconAdd(poiGroup);
        }

        public void RemovePoiData(PoiData data)
        {
            PointsOfInterest.Remove(data);
        }

        public void RemovePoiIcon(PoiArchetype archetype)
        {
            if (_poisIconContainer == null)
            {
                return;
            }

            _poisIconContainer.OnIconRemove(archetype);
        }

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

        /// <summary>
        /// Destroys the container and clears the reference, so later calls return early.
        /// </summary>
        public void DestroyPois()
        {
            if (_poisIconContainer == null)
            {
                return;
            }

            _poisIconContainer.Destroy();
            SetPoiIconContainer(null);
        }

        /// <summary>
        /// Walks from the end so entries removed during exit do not shift those still to visit.
        /// </summary>
        public void RemoveAllCharactersFromInside()
        {
            for (int i = _charactersInside.Count - 1; i >= 0; i--)
            {
                Character character = (Character) _charactersInside[i];
                character.ExitEnterableImmediately();
                character.Movement.StopMoving();
            }
        }
        
        #region for tests
        private void LogBuildingId()
        {
            Debug.Log($"{ID}");
        }
        private void LogBuildingState()
        {
            Debug.Log($"{StateMachine.CurrentState}");
        }
        private void LogPoiTags()
        {
            Debug.Log($"Building({gameObject.name} ID:{ID} OsmID:{RawBuilding.Data.OsmId}) | PointsOfInterest.Count: {PointsOfInterest.Count} tags:", gameObject);
            foreach(var poiData in RawBuilding.PointsOfInterest)
            {
                Debug.Log($"Tags in PoiData Id:{poiData.Id} | OsmId:{poiData.OsmId} :", gameObject);
                foreach(var pair in poiData.Tags)
                {
                    Debug.Log($"{pair.Key} | {pair.Value}");
                }
            }
        }
        #endregion

        /// <summary>
        /// Orders by descending volume, so sorting puts the largest building first. A null other
        /// counts as smaller, so null entries sort to the front.
        /// </summary>
        public int CompareTo( Building other )
        {
            if ( other == null )
            {
                return 1;
            }

            if ( Volume > other.Volume )
            {
                return -1;
            }

            if ( Volume < other.Volume )
            {
                return 1;
            }

            return 0;
        }

        public string Id => ID.ToString();
        
        /// <summary>
        /// Matches either the draft id or the numeric building id as text.
        /// </summary>
        [EventMethod("HasId")]
        public bool HasId( string id )
        {
            if ( Type == id || Id == id )
            {
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Drops every subscriber of the three static events listed below.
        /// </summary>
        public static void ClearStaticEvents()
        {
            OnResourceFoundInBuilding = null;
            OnSquadEnterAbandonedBuilding = null;
            OnDestroyAction = null;
        }

        public string Type => Draft.Id;
        public List<PoiData> PointsOfInterest => RawBuilding.PointsOfInterest;
        public Vector3 Pivot => RoofCenterPosition;
        public float Volume => _volume;
        public bool Culling => true;

        /// <summary>
        /// Applies the fill and construction flags to roof elements, entrances and balconies.
        /// </summary>
        public void SetBuildingElementsStyle( bool fillValue, bool isUnderConstruction )
        {
            SetValueToDecorationMaterial( fillValue, isUnderConstruction, RawBuilding.RoofElements );
            SetValueToDecorationMaterial( fillValue, isUnderConstruction, RawBuilding.Entrances );
            SetValueToDecorationMaterial( fillValue, isUnderConstruction, RawBuilding.Balconies );
        }

        public void DestroyDecorations()
        {
            foreach (MapObject decoration in RawBuilding.RoofElements.Concat<MapObject>(RawBuilding.Entrances).Concat(RawBuilding.Balconies))
            {
                decoration.Destroy();
            }
        }

        /// <summary>
        /// Each flag becomes 1 or 0 and is written into the object's property wrapper. Objects with
        /// a GameObject also receive the same shared property block on every child renderer.
        /// </summary>
        private void SetValueToDecorationMaterial( bool fillValue, bool isUnderConstruction, IEnumerable<MapObject> gpuMapObjects )
        {
            var fillValueName = "_AdaptationFill";
            var isUnderConstructionName = "_IsUnderConstruction";

            MaterialPropertyBlock propertyBlock = new MaterialPropertyBlock();
            propertyBlock.SetFloat( fillValueName, fillValue ? 1 : 0 );
            propertyBlock.SetFloat( isUnderConstructionName, isUnderConstruction ? 1 : 0 );

            foreach ( MapObject mapObject in gpuMapObjects )
            {
                mapObject.MaterialPropertyBlockWrapper.SetFloat( fillValueName, fillValue ? 1 : 0 );
                mapObject.MaterialPropertyBlockWrapper.SetFloat( isUnderConstructionName, isUnderConstruction ? 1 : 0 );

                if ( mapObject.GameObject )
                {
                    foreach ( MeshRenderer meshRenderer in mapObject.GameObject.GetComponentsInChildren<MeshRenderer>())
                        meshRenderer.SetPropertyBlock( propertyBlock );
                }
            }
        }

        /// <summary>
        /// Prefix match against the gameplay group name of any point of interest.
        /// </summary>
        [EventMethod("ContainsPoiGroup")]
        public bool ContainsPoiGroup( string groupId )
        {
            foreach ( PoiData poiData in PointsOfInterest )
            {
                if ( _poiController.TryGetGameplayPoiGroup( poiData, out GameplayPoiGroup group ) )
                {
                    if ( group.Name.StartsWith( groupId ) )
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// True when any point of interest maps to a gameplay group.
        /// </summary>
        public bool HasAnyPoiGroup()
        {
            foreach ( PoiData poiData in PointsOfInterest )
            {
                if ( _poiController.TryGetGameplayPoiGroup( poiData, out GameplayPoiGroup group ) )
                {
                    return true;
                }
            }

            return false;
        }

        Transform IShotEnterable.transform => transform;
        [EventMethod("IsAbandon")] public bool IsAbandon() => StateMachine.IsAbandoned;
        [EventMethod("IsAdapted")] public bool IsAdapted() => IsDone;
        /// <summary>
        /// Scavenging counts as started once ScavengeWork exists, even after it has finished.
        /// </summary>
        [EventMethod("IsScavengeStarted")] public bool IsScavengeStarted() => ScavengeWork != null;
        [EventMethod("ScavengeNotStarted")] public bool ScavengeNotStarted() => !IsScavengeStarted();

        [EventMethod("HasMarker")]
        public bool HasMarker(string id)
        {
            foreach (var marker in _markers)
            {
                if ( marker.Id == id )
                {
                    return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// HeightBetweenOptimized is the parameter-parsing entry registered for scripted events.
        /// </summary>
        [EventMethod( "HeightBetween", typeof( Building ), nameof( HeightBetweenOptimized ) )]
        public bool HeightBetween(float min, float max)
        {
            return RawBuilding.Height > min && RawBuilding.Height < max;
        }

        private void HeightBetweenOptimized( EventMethod.Parameter[] parameters, EventMethod.WrappedBool result )
        {
            // Fast path for scripted events: the two string parameters are parsed as min and max;
            // parsing uses the invariant culture and throws on invalid text. Both bounds are
            // exclusive.
            result.Value = HeightBetween( float.Parse(parameters[0].Value, CultureInfo.InvariantCulture), float.Parse(parameters[1].Value, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The marker removes itself from the set when it is destroyed.
        /// </summary>
        public void AddMarker( EventMarker eventMarker )
        {
            _markers.Add( eventMarker );
            eventMarker.OnDestroy += MarkerRemoved;
        }

        private void MarkerRemoved( EventMarker obj )
        {
            _markers.Remove( obj );
        }

        /// <summary>
        /// Counts characters of the given fraction against inclusive bounds. Characters without a
        /// group are not counted, and each entry is cast to Character.
        /// </summary>
        [EventMethod("FractionCharactersBetween")]
        public bool FractionCharactersBetween(Fraction fraction, int min, int max)
        {
            var count = 0;

            foreach ( Character character in _charactersInside )
            {
                if ( character.Group != null && character.Group.Fraction == fraction)
                {
                    count++;
                }
            }

            return count >= min && count <= max;
        }
        
        [EventMethod("WorkersInsideBetween")]
        public bool WorkersInsideBetween(int min, int max)
        {
            var count = GetWorkersInsideCount();

            return count >= min && count <= max;
        }

        public int GetWorkersInsideCount()
        {
            var count = 0;

            foreach ( Character character in _charactersInside )
            {
                if ( character.IsWorker )
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Disables the RecastMeshObj component and updates the graph over the collider's bounds.
        /// Without that component it only logs an error.
        /// </summary>
        public override void RestoreNavigation()
        {
            if (!TryGetComponent<RecastMeshObj>(out RecastMeshObj recastMeshObject))
            {
                Debug.LogError( "Building don't contains RecastMeshObj component" );
                return;
            }
         
            recastMeshObject.enabled = false;
           
            PathfindingUtils.UpdateGraph(_collider.bounds);
        }

        /// <summary>
        /// Clears House from the end of the list, so the loop stays valid if that removes the
        /// citizen from LivingCitizens.
        /// </summary>
        public void RemoveLivingCitizens()
        {
            for (int i = LivingCitizens.Count - 1; i >= 0; i--)
            {
                LivingCitizens[i].HouseData.House = null;
            }
        }

        /// <summary>
        /// A count of zero or less means every citizen; otherwise at most count citizens, taken
        /// from the front.
        /// </summary>
        public void FindNewHousesForCitizens(int count = -1)
        {
            count = count > 0 ? Mathf.Min(count, LivingCitizens.Count) : LivingCitizens.Count;

            for (int i = 0; i < count; i++)
            {
                LivingCitizens[i].FindBestHouse();
            }
        }

        /// <summary>
        /// Ground position only: y is zeroed.
        /// </summary>
        public JobHouseData GetHouseData()
        {
            Int3 position = (Int3) Position;
            position.y = 0;
            return new JobHouseData
            {
                ID = ID,
                Position = position,
                Priority = Draft.HousePriority
            };
        }

        public bool IsTooSmall => BuildingsDatas.Instance.GetBuildingScaleType(this) == BuildingScaleType.Small;


        #region Nested Types

        /// <summary>
        /// Wall list built once from the foundation edges. It answers queries for a random valid
        /// wall, the nearest attack wall, the entrance wall and the walls facing away from it.
        /// </summary>
        public class WallsManager
        {
            private MapOperator.Runtime.MapObjects.Building _rawBuilding;

            public IReadOnlyList<Wall> Walls => _walls;

            private readonly List<Wall> _walls = new List<Wall>();

            public WallsManager(MapOperator.Runtime.MapObjects.Building rawBuilding)
            {
                _rawBuilding = rawBuilding;
                foreach ( var edge in rawBuilding.Data.UnitySpacePosition.FoundationPolygon.GetEdges() )
                {
                    _walls.Add( new Wall( edge, rawBuilding.Height ) );
                }
            }

            /// <summary>
            /// Tries each wall once, starting from a random index. The index is advanced before
            /// each lookup, so the first wall tried follows the random pick. Returns the first
            /// valid wall, or null if none is valid.
            /// </summary>
            [CanBeNull]
            public Wall GetRandomValidWall( Random random )
            {
                int index = random.NextInt(_walls.Count);
                
                for ( int i = 0; i < Walls.Count; i++ )
                {
                    var wall = _walls.GetLooped( ++index );

                    if ( wall.IsValid() )
                    {
                        return wall;
                    }
                }

                return null;
            }

            /// <summary>
            /// Nearest valid wall to position, measured in XZ to each wall's segment; null when no
            /// wall is valid.
            /// </summary>
            [CanBeNull]
            public Wall GetWallToAttack( Vector3 position )
            {
                Wall minDistWall = null;
                float minDist = float.MaxValue;

                foreach ( Wall wall in _walls )
                {
                    if ( !wall.IsValid() )
                    {
                        continue;
                    }

                    var distance = Distance.PointSegment(position.ToVector2XZ(), wall.Segment);

                    if ( distance < minDist )
                    {
                        minDist = distance;
                        minDistWall = wall;
                    }
                }

                return minDistWall;
            }

            /// <summary>
            /// First wall whose segment passes within 0.1 of the first entrance in XZ; null with no
            /// entrance or no such wall.
            /// </summary>
            public Wall GetWallWithEntrance()
            {
                if ( _rawBuilding.Entrances.Count == 0 )
                {
                    return null;
                }

                for ( int i = 0; i < _walls.Count; i++ )
                {
                    if (Distance.PointSegment(_rawBuilding.Entrances[0].Position.ToVector2XZ(), _walls[i].Segment) <
                        0.1f)
                    {
                        return _walls[i];
                    }
                }

                return null;
            }

            /// <summary>
            /// Collects walls whose flipped facing is within 2 degrees of the entrance wall's
            /// facing, comparing the raw yaw values directly. Empty when there is no entrance or no
            /// entrance wall.
            /// </summary>
            public List<Wall> GetWallsOppositeToEntrance()
            {
                List<Wall> result = new List<Wall>();

                if ( _rawBuilding.Entrances.Count == 0 )
                {
                    return result;
                }

                Wall mainWall = GetWallWithEntrance();

                if ( mainWall == null )
                {
                    return result;
                }

                for ( int i = 0; i < _walls.Count; i++ )
                {
                    if ( Mathf.Abs( ((Walls[i].LookAtRotation * Quaternion.Euler( 0, 180, 0 )).eulerAngles.y) -
                                    (mainWall.LookAtRotation.eulerAngles.y) ) < 2 )
                    {
                        result.Add( _walls[i] );
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// One foundation edge plus the building height, used for attack positions, emblem
        /// placement and a cached walkability test.
        /// </summary>
        public class Wall
        {
            private const float SeparationX = 3f;
            private const float SeparationY = 4f;

            private Segment2 _segment;
            private readonly float _height;

            private bool _areTestPointsCached;
            private bool _isValid;

            public Segment2 Segment => _segment;

            /// <summary>
            /// Faces along the segment direction turned 90° about Y.
            /// </summary>
            public Quaternion LookAtRotation =>
                Quaternion.LookRotation(_segment.Direction.ToVector3XZ()) * Quaternion.Euler(0f, -90f, 0f);

            /// <summary>
            /// Five evenly spaced samples along the segment, used by IsValid.
            /// </summary>
            private readonly Vector3[] _testPoints = new Vector3[5];

            public Wall(Segment2 segment, float height)
            {
                _segment = segment;
                _height = height;
            }

            /// <summary>
            /// A third of count, rounded down, becomes climbing points up the wall face. The rest
            /// are ground points at random 10–90% along the wall, one unit off the segment on its
            /// clockwise side. Example: count 10 asks for 3 climbing points; if the wall is too
            /// short or too low for any, all 10 are ground points.
            /// </summary>
            public void GetAttackPositions( int count, List<Vector3> result )
            {
                result.Clear();
                var climbingPoints = count / 3;
                AddClimbingPoints(climbingPoints, result);

                for ( int i = 0, normalPoints = count - result.Count; i < normalPoints; i++ )
                {
                    result.Add(GetAttackPointOnSegment((UnityEngine.Random.Range(0.1f, 0.9f))));
                }
            }

            /// <summary>
            /// Lays a grid of cells 3 wide and 4 high over the wall face and takes one jittered
            /// point per cell until count is reached. A wall no taller than 4 or no longer than 3
            /// gets no climbing points.
            /// </summary>
            private void AddClimbingPoints( int count, List<Vector3> result )
            {
                if ( count <= 0 || SeparationY >= _height || SeparationX >= _segment.Length )
                {
                    return;
                }

                var yIncrement = SeparationY / _height;
                var xIncrement = SeparationX / _segment.Length;

                // Example: height 12 and length 9 give steps of 1/3, so rows start at 1/6 and 1/2
                // and columns likewise, which yields at most 4 points.
                for ( var y = yIncrement * 0.5f; y <= 1 - yIncrement; y += yIncrement )
                {
                    for ( var x = xIncrement * 0.5f; x <= 1 - xIncrement; x += xIncrement )
                    {
                        var xValue = UnityEngine.Random.Range( x, x + xIncrement * 0.5f );
                        var yValue = UnityEngine.Random.Range( y, y + yIncrement * 0.5f );
                        var point = GetAttackPointOnSegment( xValue );
                        result.Add( point.SetY( _height * yValue ) );
            
                        if ( result.Count == count ) { return; }
                    }
                }
            }

            private Vector3 GetAttackPointOnSegment(float xValue, float offsetFromSegment = 1)
            {
                return _segment.GetPoint(xValue).ToVector3XZ() +
                               _segment.Direction.RotateCw90().ToVector3XZ() * offsetFromSegment;
            }

            /// <summary>
            /// Point along the wall at roof height.
            /// </summary>
            public Vector3 GetEmblemPosition(float segmentPosition)
            {
                return Segment.GetPoint(segmentPosition).ToVector3XZ().SetY(_height);
            }

            /// <summary>
            /// Places test points at t = 0, 0.25, 0.5, 0.75 and 1, then drops each onto the active
            /// terrain height.
            /// </summary>
            public void CacheTestPoints()
            {
                if ( _testPoints.Length == 0 ) { return; }

                if ( _testPoints.Length == 1 )
                {
                    _testPoints[0] = _segment.Center.ToVector3XZ();
                    return;
                }

                for ( int i = 0; i < _testPoints.Length; i++ )
                {
                    _testPoints[i] = MapOperator.Runtime.Utils.Geometry.GeometryUtility.PointOnSegment2(_segment.a, _segment.b, (float) i / (_testPoints.Length - 1)).ToVector3XZ();
                }

                for ( int i = 0; i < _testPoints.Length; i++ )
                {
                    _testPoints[i] = _testPoints[i].SetY( Terrain.activeTerrain.SampleHeight( _testPoints[i] ) );
                }

                _areTestPointsCached = true;
            }

            

            /// <summary>
            /// The verdict is computed once per wall and afterwards read from _isValid, because the
            /// static ValidatedWalls set shared by all walls records which walls were tested. A
            /// wall is valid when every test point lies within 1.5 of its nearest graph node.
            /// </summary>
            public bool IsValid()
            {
                if (!ValidatedWalls.Add( this ))
                {
                    return _isValid;
                }
                
                if (!_areTestPointsCached)
                {
                    CacheTestPoints();
                }

                foreach ( Vector3 testPoint in _testPoints )
                {
                    if ( (testPoint - PathfindingUtils.GetNearest( testPoint ).position).magnitude >= 1.5f )
                    {
                        _isValid = false;

                        return _isValid;
                    }
                }

                _isValid = true;

                return _isValid;
            }
            
            public static readonly HashSet<Wall> ValidatedWalls = new HashSet<Wall>();
        }

        /// <summary>
        /// Counts as HQ only while the draft is an HQ and the building is done, under repair or
        /// being extra-adapted.
        /// </summary>
        public bool IsHq => (IsDone || IsRepairing || IsExtraAdapting) && Draft.IsHq;

        
        #endregion

        public float FightTime { get; set; }

        public IReadOnlyList<ICharacter> CharactersInside => _charactersInside;

        public override int ClickPriority => _clickPriority;

        public bool IsFightInside { get; set; }
        public bool HasPoiIcons => _poisIconContainer != null;
        public bool IsInteractable => Draft.IsInteractable;

        public ICollection<PoiMapIcon> PoiMapIcons => _poisIconContainer?.PoiIcons;

        public int PoisIconsCount => _poisIconContainer?.PoiIcons.Count ?? 0;

        public PoiMapIcon GetFirstPoi => _poisIconContainer?.GetFirst();

        public InGameResources.ResourceQuantity[] DeconstructionResources => _deconstructionResources;
        public PartialBuildingHandler PartialBuildingHandler => _partialBuildingHandler;

        /// <summary>
        /// A building with positive health is shooting if a fight happened within the last second
        /// of gameplay time, occupied if anyone is inside, and passive otherwise. Missing health or
        /// zero hp gives None.
        /// </summary>
        public override TargetType TargetType
        {
            get
            {
                if ( Health != null && Health.Hp > 0 )
                {
                    if ( DoseFightOccuredInsideIn( 1 ) )
                    {
                        return TargetType.BuildingShooting;
                    }

                    if ( CharactersInside.Count > 0 )
                    {
                        return TargetType.BuildingPassiveWithHuman;
                    }

                    return TargetType.BuildingPassive;
                }

                return TargetType.None;
            }
        }
    }
}
