/*
 * Ties together one squad of characters as a single map unit. It owns the character list and the
 * shared crate container, the visibility and view range, the fight range, the attackers and
 * target, the pointer icon and the info-panel links. Characters join and leave through
 * AddCharacter and RemoveCharacter, which recompute capacity, view range, pointer, collider size
 * and fight range, and subscribe to or drop the character's health and enterable events. Entering
 * or leaving an enterable, being attacked and target changes arrive as events and update the
 * shared state. CustomUpdate drives the per-frame work. CustomFactory builds a group in a fixed
 * order, and FractionAssigner sets it up per fraction, giving player groups fog-of-war detection
 * and NPC groups a detector-collider view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cameras;
using Controllers;
using Controllers.Dragging.Strategies;
using Controllers.Exchange;
using Controllers.Time;
using Controllers.Weather;
using Core;
using Core.States;
using Expedition;
using Gameplay.Buildings;
using Gameplay.CollisionDetections;
using Gameplay.CollisionDetections.Reactions;
using Gameplay.Core;
using Gameplay.Core.EnterableSystem;
using Gameplay.FogOfWar;
using Gameplay.GameResources;
using Gameplay.Guns;
using Gameplay.Immigrants;
using Gameplay.MapLayers;
using Gameplay.ObjectsSearching;
using Gameplay.Rebuilding;
using Gameplay.Rebuilding.Gates;
using Gameplay.Rebuilding.Towers;
using Gameplay.Scavenge;
using Gameplay.Signals;
using Gameplay.Units.AI;
using Gameplay.Units.Characters;
using Gameplay.Units.Characters.States;
using Gameplay.Units.Enemy;
using Gameplay.Units.Equipment;
using Gameplay.Units.FoodConsuming;
using Gameplay.Units.Icons;
using Gameplay.Units.Interfaces;
using Gameplay.Units.LineOfSlight;
using Gameplay.Units.MouseEventHandlers;
using Gameplay.Units.Movements;
using Gameplay.Units.Movements.Paths;
using Gameplay.Units.Orders;
using Gameplay.Units.Player;
using Gameplay.Units.Spawning;
using Gameplay.Units.States;
using IdleState = Gameplay.Units.States.IdleState;
using Gameplay.Units.Virtual;
using Gameplay.Vehicles;
using GameInput.Interfaces;
using JetBrains.Annotations;
using Pathfinding;
using ScriptableObjectScripts.Containers;
using ScriptableObjectScripts.UI;
using Unity.Mathematics;
using UnityEngine;
using Utilities;
using Utilities.Extensions;
using Zenject;
using Audio;
using Random = Unity.Mathematics.Random;
using GameInput;
using UI;
using UI.InfoPanels;
using EventsSystem;
using EventsSystem.EventMethods.Attributes;
using EventsSystem.Triggers;

namespace Gameplay.Units
{
    public sealed class Group : ExtendedMonoBehavior, IGroup, ITargetable, IPositionUser, IUpdatable, IResourcesHolder,
        INeedRefreshUI, ISearchableObject
    {
        #region SerializeFields

        [SerializeField] private Movements.GroupMovement _movement;
        [SerializeField] private GunFireEffect _gunFireEffect;
        [SerializeField] private GroupAudioChatter _groupAudioChatter;
        [SerializeField] private Radio _radio;
        [SerializeField] private GroupLightsController _lightsController;
        /// <summary>
        /// Particle trail that plays only while the group is visible and time is not paused;
        /// ScaleTail sizes it from the group's fill.
        /// </summary>
        [SerializeField] private ParticleSystem tail;
        [SerializeField] private DelayedPointerShower _delayedPointerShower;
        [SerializeField] private VehicleHandler _vehicleHandler;
        [SerializeField] private OrdersHandlers _ordersHandlers;
        [SerializeField] private PlayerGroupStatusHandler _playerGroupStatusHandler;
        [SerializeField] private PathDrawer _pathDrawer;
        [SerializeField] private GroupSelectionHandler _groupSelectionHandler;
        [SerializeField] private GroupWeaponsHandler _groupWeaponsHandler;
        [SerializeField] private GroupGearHandler groupGearHandler;
        [SerializeField] private GroupFoodConsumer _groupFoodConsumer;
        [SerializeField] private FieldOfViewVisualizer _fieldOfViewVisualizer;
        [SerializeField] private CollisionDetector _detector;
        [SerializeField] private FogOfWarBehavior _fogOfWarBehavior;
        [SerializeField] private AIManager _aiManager;
        [SerializeField] private ClickableMonoBehaviour _clickableMonoBehaviour;
        [SerializeField] private StancesHandler stancesHandler;
        [SerializeField] private WallOnPathFinder _wallOnPathFinder;
        [SerializeField] private bool _drawAppetiteGizmo;

#pragma warning restore 0649

        #endregion

        /// <summary>
        /// Groups currently attacking this one. The set keeps each attacker once, so its OnEmpty
        /// and OnTargetChanged handlers are added only once.
        /// </summary>
        private readonly HashSet<IGroup> _attackedBy = new HashSet<IGroup>();

        /// <summary>
        /// One signal instance whose data is overwritten and fired again on every attack, so no new
        /// allocation is made per hit.
        /// </summary>
        private readonly GroupAttackedSignal _groupAttackedSignal = new GroupAttackedSignal();

        private readonly List<Character> _characters = new List<Character>();
        /// <summary>
        /// Starts true, so the first Show call returns early until a Hide has run.
        /// </summary>
        private bool _isVisible = true;

        /// <summary>
        /// Extra ids that HasId also accepts, so event conditions can match this group under more
        /// than one id.
        /// </summary>
        public readonly List<string> HelpingIds = new List<string>();


        [Inject] private GroupIconsPool _groupIconsPool;
        [Inject] private TimeController _timeController;
        [Inject] private ResourcesController _resourcesController;
        [Inject] private ViewLayersController _viewLayersController;
        [Inject] private GroupSpawnPointsController _groupSpawnPointsController;
        [Inject] private GroupsConfig _groupsConfig;
        [Inject] private ExchangeController _exchangeController;
        [Inject] private VehiclesController _vehiclesController;
        [Inject] private SignalBus _signalBus;
        [Inject] private MarkersController _markersController;
        [Inject] private AdaptConfig _adaptConfig;
        private GroupMouseEventsHandler _groupMouseEventsHandler;

        private CollisionReactBehaviour _collisionReactBehaviour;
        private ScavengeHandler _scavengeHandler;
        private EnemiesProvider _enemiesProvider;
        public TargetableComponent OpponentsContainer { get; } = new TargetableComponent();
        /// <summary>
        /// Shared crate container. Its capacity is reset to the character count on every add or
        /// remove through UpdateResourceContainerCapacity.
        /// </summary>
        public ResourcesContainer ResourcesContainer { get; } = new ResourcesContainer(100000000);


        private Vector3 _position;
        private Fraction _fraction;

        /// <summary>
        /// Gameplay time the group has gone unseen. It is reset to zero while visible and read by
        /// TryToConvertIntoSpawnPoint.
        /// </summary>
        private float _timeNotSeen;

        private TargetHandler _targetHandler;
        private TargetSelector _targetSelector;

        [NonSerialized] public bool ConvertIntoSpawnPoint;
        [NonSerialized] public bool HealInBuildings;
        [NonSerialized] public bool DropResourcesToLastBuilding;
        [NonSerialized] public bool ImmigrantsTransmissionPlayed;
        [NonSerialized] public bool HasLeader;
        [NonSerialized] public ImmigrantsState ImmigrantsState;
        /// <summary>
        /// A value above zero replaces the range computed from character stats, including the
        /// structure modifier.
        /// </summary>
        [NonSerialized] public float ViewRangeOverride;

        public Action<Group> OnClickedForExchange;

        public IReadOnlyList<Character> Characters => _characters;
        public IReadOnlyList<ICharacter> ICharacters => _characters;
        public string Id { get; private set; }
        public StateMachine StateMachine { get; private set; }
        public float SeparationBetweenCharacter { get; set; }
        public LairFinder LairFinder { get; private set; }
        public GroupDraft Draft { get; private set; }
        public bool ItemsRefillBlocked { get; private set; }

        public Vector3 Position => _position;

        public string Type => Draft.name;

        public GroupMovement Movement => _movement;

        public GroupAudioChatter AudioChatter => _groupAudioChatter;
        public string GroupName { get; private set; }
        public AffiliationProvider AffiliationProvider { get; private set; }

        [CanBeNull] public IEnterable Enterable { get; private set; }

        public float PatrolRange { get; set; }
        public Vector3 PatrolOrigin { get; set; }

        public float FightRange { get; private set; }

        /// <summary>
        /// Grows linearly with member count. For example, an avoid radius of 1 gives a
        /// ClearanceRadius of 1.3, and with 4 characters the radius is 1.3 * 4 * 0.7 = 3.64.
        /// </summary>
        public float Radius => ClearanceRadius * _characters.Count * 0.7f;

        /// <summary>
        /// Last value applied by SetViewRange. It is used for IsInViewRange and copied onto the NPC
        /// detector collider.
        /// </summary>
        private float ViewRange { get; set; }

        public float ParkingPointMaxDistance => _adaptConfig.ParkingPointMaxDistance;

        public Building LastVisitedBuilding { get; set; }
        public Quaternion WallAttackLookRotation { get; private set; }
        public FogOfWarHandler FogOfWarHandler { get; set; }
        public GunFireEffect GunFireEffect => _gunFireEffect;
        public Radio Radio => _radio;
        public GroupLightsController LightsController => _lightsController;
        public Pointer Pointer { get; private set; }
        public ClickableMonoBehaviour Clickable => Pointer.ClickableMonoBehaviour;
        public VehicleHandler VehicleHandler => _vehicleHandler;
        public Fraction Fraction => _fraction;
        /// <summary>
        /// Derived from the current order, not from a flag, so it turns true only while a
        /// DisbandOrder is active.
        /// </summary>
        public bool IsDisbanding => _ordersHandlers.CurrentOrder is DisbandOrder;

        public OrdersHandlers OrdersHandlers => _ordersHandlers;
        public PlayerGroupStatusHandler PlayerGroupStatusHandler => _playerGroupStatusHandler;
        public PathDrawer PathDrawer => _pathDrawer;
        public GroupSelectionHandler SelectionHandler => _groupSelectionHandler;
        public GroupWeaponsHandler WeaponsHandler => _groupWeaponsHandler;
        public GroupGearHandler GearHandler => groupGearHandler;

        public GroupFoodConsumer FoodConsumer => _groupFoodConsumer;
        public CollisionDetector CollisionDetector => _detector;
        public GroupMouseEventsHandler GroupMouseEventsHandler => _groupMouseEventsHandler;
        public EnemiesProvider EnemiesProvider => _enemiesProvider;
        public FieldOfViewVisualizer FieldOfViewVisualizer => _fieldOfViewVisualizer;
        public WallOnPathFinder WallOnPathFinder => _wallOnPathFinder;
        public TargetHandler TargetHandler => _targetHandler;
        public TargetSelector TargetSelector => _targetSelector;

        public AIManager AIManager => _aiManager;

        public bool IsScavenging => _scavengeHandler.IsScavenging;

        public bool MarkedToDestroySilence => _markToDestroySilence;

        public event Action<IGroup> OnEmpty;
        public event Action<Character> OnCharacterAdded;
        public event Action<Character> OnCharacterRemoved;
        public event Action OnCharactersSwaped;
        public event Action<int> CharactersNumberChanged;
        public event Action<ClickableMonoBehaviour> OnGroupArrivedToClickable;
        public event Action<GameObject> refreshUI;
        public event Action<Group> OnBecomeVisible;
        public event Action<Group> OnBecomeInvisible;
        public event Action<string> OnGroupNameChanged;


        /// <summary>
        /// Links the container's update, add and drop events to this group, and reapplies the view
        /// range at sunrise and sunset because night and day use different stats.
        /// OnDestroyExplicitly removes each of these subscriptions.
        /// </summary>
        void Awake()
        {
            ResourcesContainer.OnResourcesUpdated += OnResourcesUpdated;
            ResourcesContainer.OnResourceAdded += OnResourceAdded;
            ResourcesContainer.OnReadyToDrop += HandleReadyToDrop;

            ResourcesContainer.SetDragStyle(DragStyle.Placing);

            OnGroupArrivedToClickable += ArrivedToClickable;
            _viewLayersController.OnLayersUpdated += HandleLayersUpdated;

            _timeController.AtSunrise += UpdateViewRangeNoImmediately;
            _timeController.AtSunset += UpdateViewRangeNoImmediately;
        }


        public static event Action<Vehicle> OnVehicleSpotted;
        public static event Action<string> OnPlayerGroupArrivedToMarkerId;
        public static event Action<Group, IEnterable> OnGroupExitEnterable;
        public static event Action<Group> ResourcesUpdatedInGroup;

        /// <summary>
        /// Nulls four of the static events so handlers from an old scene do not linger.
        /// </summary>
        public static void ClearStaticEvents()
        {
            OnVehicleSpotted = null;
            OnPlayerGroupArrivedToMarkerId = null;
            OnGroupExitEnterable = null;
            OnGroupHpChanged = null;
        }

        /// <summary>
        /// Only player groups re-broadcast arrival, keyed by the clickable's id.
        /// </summary>
        private void ArrivedToClickable(ClickableMonoBehaviour obj)
        {
            if (Fraction == Fraction.Player)
                OnPlayerGroupArrivedToMarkerId?.Invoke(obj.Id);
        }

        /// <summary>
        /// Radio chatter for a spotted group: infected groups give the horde line, and other
        /// fractions give the raider line only when this group's affiliation to them is Hostile.
        /// </summary>
        public void ReactToGroupSpotted(IGroup group)
        {
            if (Fraction != Fraction.Player)
                return;

            if (group.Fraction == Fraction.Infected)
            {
                Radio.SayHordeSpotted(group);
            }
            else if (AffiliationProvider.Get(group.Fraction) == Affiliation.Hostile)
            {
                Radio.SayRaidersSpotted(group);
            }
        }

        /// <summary>
        /// Only ownerless vehicles count as discovered. The static event fires before the vehicle
        /// is marked discovered.
        /// </summary>
        public void ReactToVehicleSpotted(Vehicle vehicle)
        {
            if (vehicle.Owner == null)
            {
                OnVehicleSpotted?.Invoke(vehicle);
                vehicle.DiscoverVehicle();
            }
        }

        public event Action<Group> OnReadyToReplenish;

        #region OnDestroy

        public event Action<Group> OnDisband;
        public event Action<Pointer> OnPointerChanged;
        public static event Action<Group> OnGroupHpChanged;

        /// <summary>
        /// Undoes every subscription made in Awake and SetIcon and disposes the fraction-specific
        /// handlers. It then returns the pointer to the pool with a death animation instead of a
        /// plain despawn.
        /// </summary>
        protected override void OnDestroyExplicitly()
        {
            _collisionReactBehaviour?.Dispose();
            _groupMouseEventsHandler.Dispose();

            OnBecomeVisible = null;
            OnBecomeInvisible = null;
            Pointer.Billboard.ShouldBeStacked -= ShouldBillboardStack;
            _viewLayersController.OnLayersUpdated -= Pointer.OnLayersUpdated;

            ResourcesContainer.OnResourcesUpdated -= OnResourcesUpdated;
            ResourcesContainer.OnResourceAdded -= OnResourceAdded;
            ResourcesContainer.OnReadyToDrop -= HandleReadyToDrop;

            OnGroupArrivedToClickable -= ArrivedToClickable;
            _viewLayersController.OnLayersUpdated -= HandleLayersUpdated;

            _timeController.AtSunrise -= UpdateViewRangeNoImmediately;
            _timeController.AtSunset -= UpdateViewRangeNoImmediately;

            _groupIconsPool.DespawnWithDeathAnimation(Pointer);
        }

        private void HandleReadyToDrop(ResourceCrate crate)
        {
            DropAsResource(crate);
        }

        /// <summary>
        /// The AND with activeSelf means this can only switch the visualizer off. An inactive
        /// visualizer stays inactive even when the UI layer group becomes active.
        /// </summary>
        private void HandleLayersUpdated(ViewLayersData viewLayersData)
        {
            var active = viewLayersData.IsLayerGroupActive(ViewLayerGroupId.UIGroup);
            _fieldOfViewVisualizer.gameObject.SetActive(_fieldOfViewVisualizer.gameObject.activeSelf & active);
        }

        /// <summary>
        /// Every container change is broadcast through the static event, and characters stop
        /// targeting crates to pick up once no space is left.
        /// </summary>
        private void OnResourcesUpdated()
        {
            UpdateResourcesInGroup();
            StopPickingResources();
        }

        /// <summary>
        /// While a vehicle is attached, any crate added to the group container is moved on into the
        /// trunk.
        /// </summary>
        private void OnResourceAdded(ResourcesContainer container, ResourceID id, float value)
        {
            if (_vehicleHandler.HaveVehicle())
                _vehicleHandler.Vehicle.AddToTrunkFromContainer(container);
        }

        private void StopPickingResources()
        {
            if (!HasResourceSpace())
            {
                foreach (var character in Characters)
                    character.ResourceInHandModule.SetResourceToPickUp(null);
            }
        }

        /// <summary>
        /// Compares a limit with a count of held crates. On foot the limit is the member count and
        /// only crates in hand are counted. With a vehicle the limit is the container capacity and
        /// the container's crates are added to the hands. For example, 3 members on foot with 2
        /// holding crates gives 3 &gt; 2, so true.
        /// </summary>
        public bool HasResourceSpace()
        {
            int n;

            if (VehicleHandler.Vehicle == null)
                n = Characters.Count();
            else
                n = ResourcesContainer.Capacity;

            int freeSpace;

            if (VehicleHandler.Vehicle == null)
                freeSpace = 0;
            else
                freeSpace = ResourcesContainer.GetCratesCount();

            foreach (var character in Characters)
            {
                if (character.ResourceInHandModule.HaveResource())
                    freeSpace++;
            }

            return n > freeSpace;
        }

        #endregion

        public void BlockItemRefill()
        {
            ItemsRefillBlocked = true;
        }

        public void UnblockItemRefill()
        {
            ItemsRefillBlocked = false;
        }

        /// <summary>
        /// Billboard stacking is allowed when nobody in the group is moving or the group is inside
        /// a building.
        /// </summary>
        private bool ShouldBillboardStack()
        {
            return !Movement.IsAnyCharacterMoving() || IsInBuilding();
        }

        /// <summary>
        /// Null is refused. Buildings go through CanGoToBuilding, towers are open only to the
        /// player fraction, gates are never enterable, expedition tiles decide for themselves, and
        /// any other enterable is allowed.
        /// </summary>
        public bool CanGoToEnterable(IEnterable enterable)
        {
            if (enterable.IsNull())
                return false;

            if (enterable is Building building)
                return CanGoToBuilding(building);

            return enterable switch
            {
                Tower => Fraction == Fraction.Player,
                Gate => false,
                ExpeditionTilerTile tile => tile.CanGoToTile(),
                _ => true
            };
        }

        /// <summary>
        /// Refuses buildings that are not interactable or whose destruction state reports
        /// CanNavigateInside. Otherwise it allows entry when this group is not hostile to the
        /// player, or when the building is dead.
        /// </summary>
        public bool CanGoToBuilding(Building building)
        {
            if (building == null)
                return false;

            if (!building.Draft.IsInteractable)
                return false;

            if (building.BuildingDestruction.CanNavigateInside)
                return false;

            return AffiliationProvider.Get(Fraction.Player) != Affiliation.Hostile || building.Health.IsDead();
        }

        /// <summary>
        /// The order matters. Empty groups do nothing. A group marked for silent destruction
        /// destroys its characters and skips the rest. The transform snaps to the vehicle before
        /// the position is cached, so the state machine and target selector read the current
        /// position. Spawn-point conversion runs last.
        /// </summary>
        public void CustomUpdate()
        {
            if (IsEmpty())
                return;

            if (_markToDestroySilence)
            {
                DestroySilent();
                return;
            }

            TeleportToVehicle();
            UpdateTimeNotSeen();

            _position = transform.position;

            StateMachine.CustomUpdate();
            _targetSelector.CustomUpdate();

            TryToConvertIntoSpawnPoint();
        }

        /// <summary>
        /// Accumulates gameplay delta time only while hidden, so any moment of visibility restarts
        /// the count.
        /// </summary>
        private void UpdateTimeNotSeen()
        {
            if (IsVisible())
                _timeNotSeen = 0;
            else
                _timeNotSeen += TimeController.GameplayDeltaTime;
        }

        public void KillAllCharacters()
        {
            // Walks backward, so the loop stays valid if killing a character removes it from
            // _characters.
            for (int i = _characters.Count - 1; i >= 0; i--)
            {
                _characters[i].Kill();
            }
        }

        /// <summary>
        /// Scavenging is handled only for player groups.
        /// </summary>
        public void UpdateScavenge()
        {
            if (Fraction != Fraction.Player)
                return;

            _scavengeHandler.Execute();
        }

        /// <summary>
        /// A group with the flag set is replaced by a spawn point once no fog observers see it and
        /// it has been unseen for more than 30 of accumulated gameplay time. The spawn point stores
        /// a GroupSerializedInfo snapshot, and the characters are then destroyed silently.
        /// </summary>
        private void TryToConvertIntoSpawnPoint()
        {
            if (_characters.Count == 0)
                return;

            if (!ConvertIntoSpawnPoint)
                return;

            if (FogOfWarHandler.ObserversCount <= 0 && _timeNotSeen > 30)
            {
                _groupSpawnPointsController.CreateSpawnPoint(Position, new GroupSerializedInfo(this), LairFinder == null);
                DestroySilent();
            }
        }

        #region Characters

        /// <summary>
        /// With atIndex -1 the character is appended. An index inside the list inserts before that
        /// slot, and a larger index appends. For example, with 3 members atIndex 2 inserts before
        /// the old third member, while atIndex 3 appends. A character already in the group is
        /// logged and ignored.
        /// </summary>
        public void AddCharacter(Character character, int atIndex = -1)
        {
            if (_characters.Contains(character))
            {
                Debug.LogError(
                    "Character " + character.name + " is already in group " + name);
                return;
            }

            if (atIndex == -1)
            {
                _characters.Add(character);
            }
            else if (_characters.Count - 1 >= atIndex)
            {
                _characters.Insert(atIndex, character);
            }
            else
            {
                _characters.Add(character);
            }

            HandleCharacterAdded(character);
        }

        /// <summary>
        /// Raises the container capacity and recomputes view range, counter, pointer fill and
        /// collider size for the new count. It then subscribes to the character's attack and
        /// enterable events, notifies listeners, widens the fight range if needed and lays the
        /// members out again in a circle.
        /// </summary>
        private void HandleCharacterAdded(Character character)
        {
            character.InitHpEvents();
            character.Health.OnHealthSubtracted += OnSubtractHp;
            character.Health.OnHealthUpdated += OnCharacterInGroupHpUpdated;


            StopMoving();
            UpdateResourceContainerCapacity(true);
            UpdateViewRange();
            UpdateGroupCount();
            UpdatePointer(Characters.Count);
            UpdateColliderSize();

            character.OnAttackedBy += GroupAttacked;
            character.OnEnteredEnterable += CharacterEnterEnterable;
            character.OnExitedEnterable += CharacterExitEnterable;

            OnCharacterAdded?.Invoke(character);
            CharactersNumberChanged?.Invoke(_characters.Count);

            UpdateFightRange(character.Weapon);

            Formations.AssignFormation(this, Formations.Type.Circle);
        }

        /// <summary>
        /// Any member's health change is re-broadcast as a group-level static event.
        /// </summary>
        private void OnCharacterInGroupHpUpdated()
        {
            OnGroupHpChanged?.Invoke(this);
        }

        /// <summary>
        /// The first member to enter sets Enterable and switches the pointer to indoors. When the
        /// group is hidden and the first character enters, the rest are moved in at once, because
        /// hidden members would not walk there visibly.
        /// </summary>
        private void CharacterEnterEnterable(Character character, IEnterable enterable)
        {
            Enterable = enterable;
            Pointer.SetIndoorsState(true);
            if (AreAllCharactersInEnterable())
                AllCharacterInEnterable();

            if (!IsVisible() && character.IsFirstCharacter())
            {
                TeleportToEnterable(enterable);
            }

            ShowWhenNecessary();
        }

        /// <summary>
        /// The clickable box grows with an ease-out curve, 1 - (1 - n)^2, and never drops below
        /// MinColliderSize. For example, with Max 10 and Min 4: 5 members give n 0.5, modifier 0.75
        /// and size 7.5; 1 member gives 1.9, which is raised to 4. The height stays 10.
        /// </summary>
        private void UpdateColliderSize()
        {
            if (_clickableMonoBehaviour.Collider is not BoxCollider clickableBoxCollider) return;
            float normalized = Mathf.Clamp(_characters.Count, 1f, _groupsConfig.MaxColliderSize) / _groupsConfig.MaxColliderSize;
            float modifier = 1 - Mathf.Pow(1 - normalized, 2);
            if (_groupsConfig.MaxColliderSize * modifier < _groupsConfig.MinColliderSize)
            {
                modifier = _groupsConfig.MinColliderSize / _groupsConfig.MaxColliderSize;
            }

            clickableBoxCollider.size =
                new Vector3(_groupsConfig.MaxColliderSize * modifier, 10, _groupsConfig.MaxColliderSize * modifier);
        }

        /// <summary>
        /// Deposits the carried crates first and then refills every item, not only ammo.
        /// </summary>
        private void PlayerGroupEnteredBuilding(Building building)
        {
            ReturnGroupResourcesToStockroom(building);
            RefillResourcesFromStockroom(building, false);
        }

        /// <summary>
        /// Runs once the last member is inside. Player groups get a radio line if infected are
        /// inside, plus a deposit and refill in buildings. For shootable enterables the view
        /// visualizer is lifted to the shot origin height and the structure's collider is excluded
        /// from overlap. The view range is then recomputed with the structure modifier.
        /// </summary>
        private void AllCharacterInEnterable()
        {
            if (Fraction == Fraction.Player)
            {
                if (Enterable is IFightable f && f.AreInfectedInside())
                    Radio.SayScavengingWasAttack();

                if (Enterable is Building building)
                    PlayerGroupEnteredBuilding(building);
            }

            if (Enterable is IShotEnterable shotEnterable)
            {
                _fieldOfViewVisualizer.gameObject.transform.localPosition = new Vector3(0, shotEnterable.GetShotOrigin().y, 0);
                if (shotEnterable.Collider != null)
                    _fieldOfViewVisualizer.ForceNonOverlap.Add(shotEnterable.Collider);
            }

            UpdateViewRange();
        }

        /// <summary>
        /// Skipped while an ordered exchange or a selected exchange involves this building. Crates
        /// go only to finished stockrooms that have a storage module, or to a headquarters that is
        /// not ruined.
        /// </summary>
        private void ReturnGroupResourcesToStockroom(Building building)
        {
            if (building == null)
                return;
            if (_exchangeController.IsInOrderedExchange(this, building.Enterable))
                return;
            if (_exchangeController.SelectedBuildingForExchange == building.Enterable)
                return;
            if ((building.IsDone && building.Draft.HasStorageModule && building.Draft.IsStockroom) ||
                (building.IsHq && !building.IsRuined))
            {
                building.ResourcesContainer.AddFromContainer(ResourcesContainer, true);
            }
        }

        /// <summary>
        /// Refills each character's items from its own container logic. The building is used only
        /// for the exchange checks.
        /// </summary>
        private void RefillResourcesFromStockroom(Building building, bool onlyAmmo)
        {
            if (building == null)
                return;
            if (_exchangeController.IsInOrderedExchange(this, building.Enterable))
                return;
            if (_exchangeController.SelectedBuildingForExchange == building.Enterable)
                return;
            for (var i = 0; i < _characters.Count; i++)
            {
                _characters[i].ItemsContainer.RefillItems(onlyAmmo);
            }
        }

        #region Enterable

        /// <summary>
        /// Ejects each member that is elsewhere and enters it directly into the given enterable, so
        /// the whole group ends up inside without walking.
        /// </summary>
        private void TeleportToEnterable(IEnterable enterable)
        {
            foreach (Character c in Characters)
            {
                if (c.Enterable != enterable)
                {
                    c.ExitEnterableImmediately();
                    enterable.Enter(c);
                }
            }
        }

        /// <summary>
        /// A dead member leaving does not reset the indoors pointer state. When the last member is
        /// out, the group-level exit logic runs once.
        /// </summary>
        private void CharacterExitEnterable(Character character, IEnterable enterable)
        {
            if (!character.Health.IsDead())
                Pointer.SetIndoorsState(false);

            if (enterable is IShotEnterable shotEnterable)
            {
                // Resets the visualizer to the default height of 1 that AllCharacterInEnterable
                // raised.
                _fieldOfViewVisualizer.gameObject.transform.localPosition = new Vector3(0, 1, 0);
                if (shotEnterable.Collider != null)
                    _fieldOfViewVisualizer.ForceNonOverlap.Remove(shotEnterable.Collider);
            }

            if (!IsAnyCharacterInEnterable())
            {
                OnGroupExitedEnterable(enterable);
            }

            ShowWhenNecessary();
        }

        /// <summary>
        /// Shows the group only when at least one fog observer is present and it is currently
        /// hidden.
        /// </summary>
        public void ShowWhenNecessary()
        {
            if (FogOfWarHandler.ObserversCount > 0)
                if (!IsVisible())
                    Show();
        }

        /// <summary>
        /// Mirror of ShowWhenNecessary: hides the group only when there are no observers.
        /// </summary>
        public void HideWhenNecessary()
        {
            if (FogOfWarHandler.ObserversCount <= 0)
                if (IsVisible())
                    Hide();
        }

        /// <summary>
        /// Pulls stragglers to the lead character. A building becomes LastVisitedBuilding, and
        /// player groups refill only ammo on leaving. The static exit event fires while Enterable
        /// still holds the old value, and Enterable is cleared afterwards.
        /// </summary>
        private void OnGroupExitedEnterable(IEnterable enterable)
        {
            TeleportCharacterToCorrectEntranceIfNecessary(enterable);

            if (enterable is Building building)
            {
                LastVisitedBuilding = building;

                if (Fraction == Fraction.Player)
                    RefillResourcesFromStockroom(building, true);
            }

            OnGroupExitEnterable?.Invoke(this, enterable);
            Enterable = null;

            Pointer.HideProgressBar();

            UpdateViewRange();
            Formations.AssignFormation(this, Formations.Type.Circle);
        }

        /// <summary>
        /// Uses the entrance closest to the lead character. Any member more than 2 units farther
        /// from that entrance than the lead is teleported onto the lead. For example, with the lead
        /// 1 unit away and a member 4 units away, the difference is 3, so that member is moved.
        /// </summary>
        private void TeleportCharacterToCorrectEntranceIfNecessary(IEnterable enterable)
        {
            if (_characters.Count <= 0)
                return;

            var entrance = enterable.GetClosestEntrance(_characters[0].Position);
            var distanceToFirstCharacter = Vector3.Distance(entrance, _characters[0].Position);

            for (var i = 1; i < _characters.Count; i++)
            {
                var character = _characters[i];
                var distance = Vector3.Distance(entrance, character.Position);
                if (distance - distanceToFirstCharacter > 2)
                {
                    character.Movement.Teleport(_characters[0].Position, false);
                }
            }
        }

        public void RefreshTarget()
        {
            _targetSelector.FindTarget();
        }

        private bool IsAnyCharacterInEnterable()
        {
            foreach (Character character in _characters)
            {
                if (character.IsInsideEnterable())
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true for an empty group, because no member fails the check.
        /// </summary>
        public bool AreAllCharactersInEnterable()
        {
            foreach (Character character in _characters)
            {
                if (!character.IsInsideEnterable())
                    return false;
            }

            return true;
        }

        #endregion

        /// <summary>
        /// A character not in the group is ignored. With silent set, excess crates are discarded
        /// instead of dropped. With ignoreEmpty set, the group survives with no members until
        /// CheckEmptiness runs. Subscriptions made in HandleCharacterAdded are removed here before
        /// listeners are notified.
        /// </summary>
        public void RemoveCharacter(Character character, bool silent = false, bool ignoreEmpty = false)
        {
            var index = _characters.IndexOf(character);
            if (index < 0)
                return;

            _characters.RemoveAt(index);
            UpdateViewRange();
            UpdateResourceContainerCapacity(!silent);
            UpdateGroupCount();
            UpdateColliderSize();

            character.OnAttackedBy -= GroupAttacked;
            character.OnEnteredEnterable -= CharacterEnterEnterable;
            character.OnExitedEnterable -= CharacterExitEnterable;

            character.Health.OnHealthSubtracted -= OnSubtractHp;
            character.Health.OnHealthUpdated -= OnCharacterInGroupHpUpdated;
            character.DisposeHpEvents();

            UpdatePointer(Characters.Count);

            OnCharacterRemoved?.Invoke(character);

            // Recomputes only when the removed weapon may have set the current maximum.
            RefreshFightRange(character.Weapon);

            CharactersNumberChanged?.Invoke(_characters.Count);

            if (!ignoreEmpty && IsEmpty())
                SetGroupAsEmpty();
        }

        #endregion

        #region Resources

        /// <summary>
        /// Removes one crate. Inside a building, or into the last visited building when
        /// DropResourcesToLastBuilding is set, the crate is added to that building and a
        /// building-drop signal fires. Otherwise the crate is placed on the ground at the cached
        /// group position.
        /// </summary>
        private void DropResource()
        {
            if (ResourcesContainer.HasResources == false)
                return;

            Building resourcesDropBuilding = null;

            if (Enterable is Building building)
            {
                resourcesDropBuilding = building;
            }
            else if (DropResourcesToLastBuilding && LastVisitedBuilding != null)
            {
                resourcesDropBuilding = LastVisitedBuilding;
            }

            if (resourcesDropBuilding != null)
            {
                if (ResourcesContainer.RemoveCrate(out var removedCrate))
                {
                    var resourceID = removedCrate.ResourceID;

                    resourcesDropBuilding.AddResourceToBuilding(resourceID, removedCrate.Quantity);
                    _signalBus.Fire(new ResourceDroppedSignal(resourceID,
                        resourcesDropBuilding.RoofCenterPosition, ResourceDroppedSignal.DropPlaceType.Building));
                }
            }
            else
            {
                if (ResourcesContainer.RemoveCrate(out var removedCrate))
                {
                    _resourcesController.DropResourceToCustomPos(removedCrate, _position, true);
                }
            }
        }

        /// <summary>
        /// Each pass of the loop removes one crate, dropping it through DropResource or discarding
        /// it, while the crate count exceeds the member count. The capacity is then set to the
        /// member count and a failure is logged. The final update event triggers
        /// OnResourcesUpdated.
        /// </summary>
        private void UpdateResourceContainerCapacity(bool dropResources)
        {
            for (int i = 0; i < ResourcesContainer.GetCratesCount() - Characters.Count; i++)
            {
                if (dropResources)
                {
                    DropResource();
                }
                else
                {
                    ResourcesContainer.RemoveCrate(out var _);
                }
            }

            if (!ResourcesContainer.SetCapacity(Characters.Count))
            {
                Debug.LogError("Can't decrease capacity: used capacity bigger than new capacity");
            }

            ResourcesContainer.InvokeResourcesUpdated();
        }

        #endregion

        private void UpdateViewRangeNoImmediately()
        {
            UpdateViewRange();
        }

        /// <summary>
        /// Also called at sunrise and sunset through UpdateViewRangeNoImmediately, which adds the
        /// default argument the event delegate cannot pass.
        /// </summary>
        public void UpdateViewRange(bool immediately = false)
        {
            var viewRadius = GetCurrentViewRange();
            SetViewRange(viewRadius, immediately);
        }

        /// <summary>
        /// Takes the best member's day or night range and scales it inside a Structure. For
        /// example, night ranges of 8 and 12 with a modifier of 1.5 give 18. An empty group gets 0
        /// unless an override is set.
        /// </summary>
        private float GetCurrentViewRange()
        {
            if (ViewRangeOverride > 0)
                return ViewRangeOverride;

            if (_characters.Count <= 0)
                return 0;

            float viewRange = Controllers.Time.TimeController.IsNight() ? _characters.Max(c => c.Stats.NightViewRange) : _characters.Max(c => c.Stats.DayViewRange);

            if (Enterable is Structure structure)
                return structure.InsideViewRadiusModifier * viewRange;

            return viewRange;
        }

        /// <summary>
        /// Player groups keep a fog-of-war behaviour and set its radius. NPC groups have that
        /// component destroyed in SetFraction, so their detector collider radius carries the range
        /// instead.
        /// </summary>
        private void SetViewRange(float viewRange, bool immediately = false)
        {
            ViewRange = viewRange;
            if (_fogOfWarBehavior != null)
            {
                _fogOfWarBehavior.SetRadius(viewRange, immediately);
            }
            else
            {
                _detector.Collider.radius = ViewRange;
            }
        }

        public void CheckEmptiness()
        {
            if (IsEmpty())
            {
                SetGroupAsEmpty();
            }
        }

        /// <summary>
        /// Tears the group down. It clears the target, stops the pointer shower, fires OnEmpty so
        /// attackers and targeters unsubscribe, leaves the building, releases selection and
        /// vehicle, removes fog and closes any info panel showing this group. Destroying the game
        /// object then triggers OnDestroyExplicitly.
        /// </summary>
        private void SetGroupAsEmpty()
        {
            TargetHandler.SetTarget(null, true, TargetSelector.Enable);

            if (_delayedPointerShower)
                _delayedPointerShower.Stop();
            OnEmpty?.Invoke(this);

            if (Enterable is Building thisBuilding)
                thisBuilding.RemoveGroupFromInside(this);

            SelectionHandler.Unselect();
            StopMoving();
            if (VehicleHandler.Vehicle)
                VehicleHandler.AbandonVehicle(VehicleHandler.Vehicle);

            VehicleHandler.ResetWaitingVehicle();

            if (_fogOfWarBehavior)
                _fogOfWarBehavior.Destroy();

            if (MonoBehaviourSingleton<InfoPanelController>.Instance.CurrentDisplayedPanel is SquadPanelInfo squadPanelInfo
                && squadPanelInfo.Squad == this)
            {
                MonoBehaviourSingleton<InfoPanelController>.Instance.CloseCurrentPanel(squadPanelInfo);
            }

            if (MonoBehaviourSingleton<InfoPanelController>.Instance.CurrentDisplayedPanel is GroupInfoPanel groupInfoPanel
                && groupInfoPanel.GetCurrentGroup() == this)
            {
                MonoBehaviourSingleton<InfoPanelController>.Instance.CloseCurrentPanel(groupInfoPanel);
            }

            Destroy(gameObject);
        }

        /// <summary>
        /// Reveals the attacking group and this one when observed, fires the shared attacked signal
        /// and records the attacker. A character with no group skips the signal.
        /// </summary>
        private void GroupAttacked(ICharacter opponent)
        {
            if (!opponent.IGroup.IsNull())
            {
                (opponent.IGroup as Group)?.ShowWhenNecessary();
                _groupAttackedSignal.SetData(this, opponent.IGroup);
                _signalBus.Fire(_groupAttackedSignal);
            }

            ShowWhenNecessary();
            AddAttackedBy(opponent.IGroup);
        }

        /// <summary>
        /// A new attacker makes its whole fraction hostile to this group and triggers one radio
        /// line. The attacker is forgotten when it empties or changes target, since either event
        /// removes it from the set.
        /// </summary>
        private void AddAttackedBy(IGroup group)
        {
            if (group == null)
                return;
            if (_attackedBy.Contains(group))
                return;

            if (AffiliationProvider.Get(group.Fraction) != Affiliation.Hostile)
                AffiliationProvider.Set(group.Fraction, Affiliation.Hostile);

            Radio.SayUnderAttack();
            group.OnEmpty += RemoveAttackedBy;
            group.TargetHandler.OnTargetChanged += RemoveAttackedBy;
            _attackedBy.Add(group);
        }

        /// <summary>
        /// Ignores groups not in the set, so the two subscribed events can both fire without double
        /// removal.
        /// </summary>
        private void RemoveAttackedBy(IGroup group)
        {
            if (!_attackedBy.Contains(group))
                return;

            group.OnEmpty -= RemoveAttackedBy;
            group.TargetHandler.OnTargetChanged -= RemoveAttackedBy;
            _attackedBy.Remove(group);
        }

        public bool IsAttacked() => _attackedBy.Count > 0;

        public bool IsAttackedBy(IGroup possibleAttacker) => _attackedBy.Contains(possibleAttacker);

        /// <summary>
        /// Searches only the groups the detector currently holds and compares squared distances,
        /// which keeps the same order without a square root.
        /// </summary>
        public bool TryGetClosestPlayerGroup(out IGroup closestPlayerGroup)
        {
            bool isFound = false;

            closestPlayerGroup = null;
            var closestDistance = float.PositiveInfinity;
            foreach (var group in CollisionDetector.Groups)
            {
                if (group.Fraction != Fraction.Player)
                    continue;

                var groupDistance = Vector3.SqrMagnitude(Position - group.Position);

                if (groupDistance < closestDistance)
                {
                    closestDistance = groupDistance;
                    closestPlayerGroup = group;
                    isFound = true;
                }
            }

            return isFound;
        }

        /// <summary>
        /// Returns null when no attacker remains. Destroyed attackers are skipped with IsNull.
        /// </summary>
        public IGroup GetClosestOpponent()
        {
            IGroup closetOpponent = null;
            float minDistance = float.MaxValue;
            foreach (var group in _attackedBy)
            {
                if (group.IsNull())
                    continue;

                var distance = Vector3.SqrMagnitude(Position - group.Position);

                if (distance < minDistance)
                {
                    closetOpponent = group;
                    minDistance = distance;
                }
            }

            return closetOpponent;
        }

        public bool IsEmpty()
        {
            return _characters.Count <= 0;
        }

        public bool AllCharactersAreDead()
        {
            foreach (Character character in _characters)
            {
                if (!character.IsDead())
                    return false;
            }

            return true;
        }

        public bool IsInViewRange(Vector3 position) => IsInViewRange(position, ViewRange);

        /// <summary>
        /// Inclusive: a point exactly at viewRange counts as in range.
        /// </summary>
        public bool IsInViewRange(Vector3 position, float viewRange)
        {
            return Vector3.Magnitude(Position - position) <= viewRange;
        }

        public float GetViewRadius() => ViewRange;

        /// <summary>
        /// A starving group skips the under-attack radio line for health loss.
        /// </summary>
        public void OnSubtractHp(SubtractionHpReason subtractionHpReason, float f)
        {
            ShowTakeDmg();
            if (!_groupFoodConsumer.ShouldShowStarving) Radio.SayUnderAttack();
        }

        /// <summary>
        /// Also updates the name shown on the primary or secondary squad panel when that panel
        /// shows this player group.
        /// </summary>
        public void SetGroupName(string n)
        {
            GroupName = n;
            OnGroupNameChanged?.Invoke(n);

            if (Fraction == Fraction.Player)
            {
                if (MonoBehaviourSingleton<InfoPanelController>.Instance.CurrentDisplayedPanel is SquadPanelInfo squadPanelInfo
                    && squadPanelInfo.Squad == this)
                {
                    squadPanelInfo.FillName(n);
                }

                if (MonoBehaviourSingleton<InfoPanelController>.Instance.CurrentSecondDisplayedPanel is SquadPanelInfo squadPanelInfo2
                    && squadPanelInfo2.Squad == this)
                {
                    squadPanelInfo2.FillName(n);
                }
            }
        }

        public bool IsInsideEnterable()
        {
            return !Enterable.IsNull();
        }

        public bool IsInsideEnterable(IEnterable enterable)
        {
            return IsInsideEnterable() && Enterable.Equals(enterable);
        }

        [CanBeNull]
        public IScavengable GetOccupiedScavengable()
        {
            return Enterable as IScavengable;
        }

        [CanBeNull]
        public Building GetOccupiedBuilding()
        {
            return Enterable as Building;
        }

        public bool IsInBuilding()
        {
            return Enterable is Building;
        }

        public void GroupArrivedToClickable(ClickableMonoBehaviour visitedClickable)
        {
            OnGroupArrivedToClickable?.Invoke(visitedClickable);
        }

        /// <summary>
        /// Adds the vehicle module to this group's squad panel. If the abandoned-vehicle panel for
        /// the vehicle just taken is open, it closes the panel and reselects the group so the squad
        /// panel reappears.
        /// </summary>
        public void RefreshInfoPanelAfterVehicleTaking()
        {
            if (MonoBehaviourSingleton<InfoPanelController>.Instance.CurrentDisplayedPanel is SquadPanelInfo squadPanelInfo
                && squadPanelInfo.Squad == this)
            {
                squadPanelInfo.AddVehicleModule(_vehiclesController.GetVehiclesInfo());
            }

            if (MonoBehaviourSingleton<InfoPanelController>.Instance.CurrentDisplayedPanel is AbandonedVehiclePanelInfo vehicleInfo
                && vehicleInfo.GetCurrentVehicle() == VehicleHandler.Vehicle)
            {
                MonoBehaviourSingleton<InfoPanelController>.Instance.CloseCurrentPanel(MonoBehaviourSingleton<InfoPanelController>.Instance.CurrentDisplayedPanel);
                SelectionHandler.Unselect();
                SelectionHandler.Select(false);
            }
        }

        public void RefreshInfoPanelAfterVehicleLeaving()
        {
            if (MonoBehaviourSingleton<InfoPanelController>.Instance.CurrentDisplayedPanel is SquadPanelInfo squadPanelInfo
                && squadPanelInfo.Squad == this)
            {
                squadPanelInfo.RemoveVehicleModule();
            }
        }

        /// <summary>
        /// Only widens the fight range. Shrinking is left to RefreshFightRange.
        /// </summary>
        private void UpdateFightRange(Weapon weapon)
        {
            var reach = weapon.Stats.Reach;

            if (reach > FightRange)
                FightRange = reach;
        }

        /// <summary>
        /// The 0.01 tolerance treats the removed weapon's reach as equal to the current maximum.
        /// Only then can the maximum drop, so only then is a full recompute needed.
        /// </summary>
        private void RefreshFightRange(Weapon weapon)
        {
            if (Math.Abs(weapon.Stats.Reach - FightRange) < 0.01f)
                RefreshFightRange();
        }

        /// <summary>
        /// The full recompute reads reach from each member's FightModule combat stats. Members with
        /// no reach above 0 leave the range at 0.
        /// </summary>
        public void RefreshFightRange()
        {
            FightRange = 0;

            foreach (Character character in Characters)
            {
                var stats = character.FightModule.GetCombatStats();

                var reach = stats.Reach;

                if (reach > FightRange)
                {
                    FightRange = reach;
                }
            }
        }

        # region Fight

        /// <summary>
        /// Receives the group whose target changed. It takes climbing members back to their
        /// previous state, moves the OnEmpty subscription from the previous target to the new one
        /// so a kill is noticed, and refreshes wall finding and structure attack points.
        /// </summary>
        private void OnTargetChanged(IGroup group)
        {
            RestoreFromClimbState();

            if (!group.TargetHandler.PreviousTarget.IsNull())
            {
                if (group.TargetHandler.PreviousTarget is IGroup previousGroup)
                {
                    previousGroup.OnEmpty -= OnTargetKilled;
                }
            }

            if (group.TargetHandler.Target is IGroup targetGroup)
            {
                targetGroup.OnEmpty += OnTargetKilled;
            }

            _wallOnPathFinder.OnTargetChanged();

            RefreshAttackPoints();
        }

        /// <summary>
        /// Only structure targets get per-character attack points. GetAttackPoints must fill at
        /// least Characters.Count positions, which are assigned by index. The pooled list is always
        /// returned.
        /// </summary>
        public void RefreshAttackPoints()
        {
            var attackPositions = ListPool<Vector3>.Instance.Spawn();

            var rand = this.GetRandom();
            if (TargetHandler.Target is Structure structure)
            {
                structure.GetAttackPoints(ref rand, Characters.Count, attackPositions);

                for (int i = 0; i < Characters.Count; i++)
                {
                    Characters[i].FightModule.StructureAttackPoint = attackPositions[i];
                }
            }

            ListPool<Vector3>.Instance.Despawn(attackPositions);
        }

        private void RestoreFromClimbState()
        {
            for (int i = 0; i < Characters.Count; i++)
            {
                var character = Characters[i];

                if (character.StateMachine.InState<ClimbState>())
                {
                    character.StateMachine.SetPreviousState();
                }
            }
        }

        /// <summary>
        /// Unsubscribes itself, so each target reports its kill once.
        /// </summary>
        private void OnTargetKilled(IGroup target)
        {
            if (Fraction == Fraction.Player && target.Fraction == Fraction.Infected)
                Radio.SayHordeKilled();

            target.OnEmpty -= OnTargetKilled;
        }

        #endregion

        public void StopMoving()
        {
            Movement.StopMoving();
        }


        public bool IsVisible()
        {
            return _isVisible;
        }

        /// <summary>
        /// Shows only the vehicle when there is one. Otherwise members outside an enterable are
        /// teleported to fresh formation points around the lead character, computed with the
        /// expedition grid check, and the path is recomputed because positions jumped.
        /// </summary>
        public void Show()
        {
            if (IsVisible())
                return;

            _isVisible = true;

            ShowPointer();

            if (VehicleHandler != null && VehicleHandler.HaveVehicle())
            {
                VehicleHandler.Vehicle.Show();
                return;
            }

            if (!Characters[0].IsInsideEnterable())
                Characters[0].EnableObjectAndRenderer();

            var points = ListPool<Vector3>.Instance.Spawn();
            Movement.FindCharactersPoints(Characters[0].Position, points, !ExpeditionGrid.IsOnExpedition(transform.position));

            for (int i = 0; i < _characters.Count; i++)
            {
                Character character = _characters[i];
                var movement = character.Movement;

                if (!character.IsInsideEnterable())
                {
                    movement.Teleport(points[i], false);
                    character.EnableObjectAndRenderer();
                }
            }
            ListPool<Vector3>.Instance.Despawn(points);

            Movement.Repath();
        }

        private void ShowPointer()
        {
            _delayedPointerShower.ShowPointer();
            UpdateParticleSystemState();
            AudioChatter.PlayVoices();
            OnBecomeVisible?.Invoke(this);
            _signalBus.Fire(new GroupBecameViableSignal(this));
        }

        /// <summary>
        /// Does nothing if already hidden or empty. With a vehicle only the vehicle is hidden.
        /// Otherwise the lead character keeps its object active with only the renderer off, while
        /// every other member's object is disabled.
        /// </summary>
        public void Hide(bool shouldHideImmediately = false)
        {
            if (!IsVisible() || IsEmpty())
                return;

            _isVisible = false;

            UpdateParticleSystemState();
            AudioChatter.PauseVoices();
            _delayedPointerShower.HidePointer(shouldHideImmediately);

            if (VehicleHandler != null && VehicleHandler.HaveVehicle())
            {
                VehicleHandler.Vehicle.Hide();
            }
            else
            {
                Characters[0].View.DisableRenderer();
                for (int i = 1; i < _characters.Count; i++)
                {
                    Character character = _characters[i];
                    if (character != null)
                        character.DisableObject();
                }
            }

            OnBecomeInvisible?.Invoke(this);
        }



        public void OnTimeSpeedChanged()
        {
            UpdateParticleSystemState();
        }

    
        private void UpdateParticleSystemState()
        {
            if (tail == null)
                return;

            if (TimeController.IsPaused || !IsVisible())
            {
                tail.Stop();
            }
            else
            {
                tail.Play();
            }
        }

        /// <summary>
        /// The start size is 6 times fill. For example, 3 of 6 members gives a size of 3.
        /// </summary>
        private void ScaleTail(float fill)
        {
            if (tail == null)
                return;
            var tailMain = tail.main;
            tailMain.startSize = 6 * fill;
        }

        /// <summary>
        /// While driving, the group transform follows the vehicle, so Position tracks the vehicle.
        /// </summary>
        private void TeleportToVehicle()
        {
            if (VehicleHandler.Vehicle != null)
            {
                transform.position = VehicleHandler.Vehicle.transform.position;
            }
        }

        /// <summary>
        /// Player groups show count out of the draft maximum. Other fractions show count out of
        /// count, so they always appear full.
        /// </summary>
        public void UpdateGroupCount()
        {
            Pointer.UpdateSquadCount(Characters.Count,
                Fraction == Fraction.Player ? GetMaxGroupCount() : Characters.Count);
        }

        public bool IsFightingInBuilding()
        {
            Building building = GetOccupiedBuilding();
            return building != null && building.DoseFightOccuredInsideIn(1);
        }

        /// <summary>
        /// The fill is members over the draft maximum. For example, 3 of 6 plays the damaged
        /// animation at 0.5. A fill above 1 skips the animation, but the tail is still scaled.
        /// </summary>
        public void UpdatePointer(int hordeCount)
        {
            var fill = hordeCount / (float) GetMaxGroupCount();
            if (fill <= 1)
                Pointer.Animator.PlayDamaged(fill);

            ScaleTail(fill);
        }

        public int OpponentNumber => OpponentsContainer.TargetedBy.Count;

        /// <summary>
        /// Outside buildings the type depends on the vehicle. A finished building gives None. An
        /// unfinished one gives ShootingInAbandoned when a fight happened inside within
        /// DoseFightOccuredInsideIn(3), and HumanInAbandoned otherwise.
        /// </summary>
        public TargetType TargetType
        {
            get
            {
                var building = GetOccupiedBuilding();
                if (building == null)
                {
                    if (VehicleHandler != null && VehicleHandler.HaveVehicle())
                        return TargetType.HumanInVehicle;
                    return TargetType.Human;
                }

                if (building.IsDone)
                    return TargetType.None;

                if (!building.DoseFightOccuredInsideIn(3))
                    return TargetType.HumanInAbandoned;
                return TargetType.ShootingInAbandoned;
            }
        }

        public bool NeedHealing
        {
            get
            {
                foreach (Character character in Characters)
                {
                    if (!character.Health.IsMaxWithNoTolerance)
                        return true;
                }

                return false;
            }
        }

        public void FollowWithCamera()
        {
            GameCamera.Active.FollowObject(transform);
        }

        public void UnfollowCamera()
        {
            GameCamera.Active.StopFollowingObject();
        }

        /// <summary>
        /// A single-member draft shows the lead's health fraction. Larger drafts show the member
        /// count over the maximum, so losing health without losing members shows no change.
        /// </summary>
        public void ShowTakeDmg()
        {
            float fill;
            if (GetMaxGroupCount() == 1)
            {
                fill = Characters[0].Health.GetHealthAmount01();
            }
            else
            {
                fill = Characters.Count / (float) GetMaxGroupCount();
            }

            Pointer.Animator.PlayDamaged(fill);
        }

        public int GetMaxGroupCount() => Draft.MaxSize;

        public GroupIcons GetIcons()
        {
            if (VehicleHandler.HaveVehicle())
                return VehicleHandler.Vehicle.Data.GroupIcons;
            return Draft.Icons;
        }

        public void Disband()
        {
            Radio.TurnOff();
            OnDisband?.Invoke(this);
        }

        #region Resources

        public void DropAsResource(ResourceCrate resourceCrate)
        {
            Characters[0].DropCrateAsResource(resourceCrate);
        }

        /// <summary>
        /// Swaps the pool icon. It unhooks the old pointer's events, keeps its highlight state,
        /// spawns and parents the new one, then hooks the new one and refreshes
        /// _delayedPointerShower from it, so the serialized reference is replaced on every call.
        /// </summary>
        public void SetIcon(GroupIconType groupIconType, SpecificViewLayerType specificViewLayerType)
        {
            var highlight = false;
            if (Pointer != null)
            {
                Pointer.Billboard.ShouldBeStacked -= ShouldBillboardStack;
                _viewLayersController.OnLayersUpdated -= Pointer.OnLayersUpdated;
                highlight = Pointer.IsHighlighted;
                _groupIconsPool.Despawn(Pointer);
            }

            Pointer = _groupIconsPool.Spawn(groupIconType);
            Pointer.SetGroup(this);
            Pointer.transform.SetParent(transform, false);
            Pointer.SpecificViewLayerType = specificViewLayerType;
            Pointer.UpdateState(this);

            if (highlight)
            {
                Pointer.HighlightIcon();
            }
            else
            {
                Pointer.UnhighlightIcon();
            }

            Pointer.ShowImmediately();

            _viewLayersController.OnLayersUpdated += Pointer.OnLayersUpdated;
            Pointer.Billboard.ShouldBeStacked += ShouldBillboardStack;

            _delayedPointerShower = Pointer.GetComponent<DelayedPointerShower>();

            OnPointerChanged?.Invoke(Pointer);
        }

        #endregion

        public void ChangeAffiliation(Fraction fraction, Affiliation affiliation)
        {
            AffiliationProvider.Set(fraction, affiliation);
        }

        public void TryToReplenish() => OnReadyToReplenish?.Invoke(this);

        /// <summary>
        /// Player groups keep their own setup. Other groups refresh pointer, orders, AI behaviour,
        /// colours, layer and traversable tag for the new stance toward the player.
        /// </summary>
        private void OnAffiliationChanged()
        {
            if (Fraction == Fraction.Player) return;
            Pointer.UpdateState(this);
            OrdersHandlers.ClearOrders();
            RefreshAiBehavior();
            RefreshCirclesColor();
            UpdateTraversableTagsAndLayer();
        }

        /// <summary>
        /// The layer and pathfinding tag 30 follow affiliation to the player. Hostile groups cannot
        /// traverse tag 30, while own and neutral ones can. An unlisted affiliation throws.
        /// </summary>
        private void UpdateTraversableTagsAndLayer()
        {
            switch (AffiliationProvider.Get(Fraction.Player))
            {
                case Affiliation.Own:
                    gameObject.layer = LayerMask.NameToLayer("Player");
                    Movement.SetTraversableTagState(30, true);
                    break;
                case Affiliation.Hostile:
                    gameObject.layer = LayerMask.NameToLayer("Enemy");
                    Movement.SetTraversableTagState(30, false);
                    break;
                case Affiliation.Neutral:
                    gameObject.layer = LayerMask.NameToLayer("Default");
                    Movement.SetTraversableTagState(30, true);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public void RefreshCirclesColor()
        {
            bool isHovered = Fraction == Fraction.Player && Pointer.Billboard.IsHovered;

            if (VehicleHandler.HaveVehicle())
            {
                Color color = isHovered ? Color.white : GetColor(true);
                VehicleHandler.Vehicle.SetHighlightCircleColor(color);
            }

            foreach (var character in _characters)
            {
                character.RefreshCircleColor(isHovered);
            }
        }

        /// <summary>
        /// Inactive and exchange-inactive states win as gray. An infected fraction that counts as
        /// Own gives white. Otherwise the colour follows affiliation to the player, and the game
        /// camera uses a fixed green instead of the config green.
        /// </summary>
        public Color GetColor(bool gameCamera = false)
        {
            if (StateMachine.InState<InactiveState>() || StateMachine.InState<ExchangeInactiveState>())
                return Color.gray;

            if (AffiliationProvider.Get(Fraction.Infected) == Affiliation.Own)
                return Color.white;

            return AffiliationProvider.Get(Fraction.Player) switch
            {
                Affiliation.Own => gameCamera ? new Color(0.239215687f, 1, 0.239215612f, 1) :
                    ColorsMaterialsConfig.Instance.dictionaryColors.colorGreen,
                Affiliation.Hostile => ColorsMaterialsConfig.Instance.dictionaryColors.colorRed,
                Affiliation.Neutral => Color.yellow,
                _ => throw new ArgumentOutOfRangeException()
            };
        }

        public void DestroySilent()
        {
            // Walks backward, so the loop stays valid if destroying a character removes it from
            // _characters.
            for (int i = _characters.Count - 1; i >= 0; i--)
            {
                _characters[i].DestroyCharacter(true);
            }
        }

        #region AI

        /// <summary>
        /// Own groups clear the external behaviour, and hostile or neutral groups load the draft's
        /// tree. SetBehavior then runs for every case.
        /// </summary>
        private void RefreshAiBehavior()
        {
            switch (AffiliationProvider.Get(Fraction.Player))
            {
                case Affiliation.Own:
                    AIManager.SetExternalBehavior(null);
                    break;
                case Affiliation.Hostile:
                    AIManager.SetExternalBehavior(Draft.HostileBehavior);
                    break;
                case Affiliation.Neutral:
                    AIManager.SetExternalBehavior(Draft.NeutralBehavior);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            AIManager.SetBehavior("Group", this);
        }

        #endregion

        /// <summary>
        /// Refuses targeting when empty, inactive, hiding or not an enemy to the attacker. An
        /// attacker in a vehicle that cannot leave it also cannot target a group inside a building
        /// that is not adapted.
        /// </summary>
        public bool CanBeTargeted(IGroup group)
        {
            if (IsEmpty())
                return false;

            if (StateMachine.InState<InactiveState>() || StateMachine.InState(StateType.Hiding))
                return false;

            if (!group.EnemiesProvider.IsEnemy(this))
                return false;

            if (group.VehicleHandler != null && group.VehicleHandler.HaveVehicle() && IsInBuilding())
            {
                if (Enterable is Building building && !building.IsAdapted() && !group.VehicleHandler.CanLeaveVehicle)
                {
                    return false;
                }
            }

            return true;
        }

        [UsedImplicitly]
        public class FractionAssigner
        {
            private readonly DiContainer _container;
            [Inject] private ViewLayersController _viewLayersController;
            [Inject] private GameKeysController _gameKeysController;
            [Inject] private GroupsConfig _groupsConfig;

            public FractionAssigner(DiContainer container)
            {
                _container = container;
            }

            /// <summary>
            /// Sets the fraction and parent and names the group from a static counter shared by
            /// every assigner. For example, a counter at 1000 yields "Player_1001" and then resets
            /// to 0. Player groups get fog detection and no auto-targeting. NPC groups lose their
            /// fog component and use the detector collider.
            /// </summary>
            public void SetFraction(Group group, Fraction fraction)
            {
                group._fraction = fraction;

                group.transform.SetParent(GetParent(fraction));
                group.name = string.Format("{0}_{1}", fraction, _index = _index + 1);

                if (_index > 1000)
                {
                    _index = 0;
                }

                if (fraction == Fraction.Player)
                {
                    group._groupMouseEventsHandler = new PlayerMouseEventsHandler(group, _gameKeysController);
                    group._collisionReactBehaviour = _container.Instantiate<PlayerReactBehavior>(new object[]
                        {group, group.CollisionDetector, group._fogOfWarBehavior});

                    group._fogOfWarBehavior.EnableDetection();

                    group._targetSelector.Enable = false;
                    group._wallOnPathFinder.enabled = false;
                }
                else
                {
                    group._collisionReactBehaviour = _container.Instantiate<NpcReactBehavior>(new object[]
                        {group, group.CollisionDetector});

                    group._groupMouseEventsHandler = new EnemyMouseEventsHandler(group, _gameKeysController);

                    if (group._fogOfWarBehavior != null)
                    {
                        UnityEngine.Object.Destroy(group._fogOfWarBehavior);
                        group._fogOfWarBehavior = null;
                    }

                    group.PathDrawer.Draw = false;
                    group.CollisionDetector.gameObject.SetActive(true);
                    // Copies the current ViewRange. On a freshly created group with no members
                    // this is 0 until SetViewRange runs.
                    group.CollisionDetector.Collider.radius = group.ViewRange;

                    group._targetSelector.Enable = true;
                    group._wallOnPathFinder.enabled = true;
                }

                // Returns early when AffiliationProvider is still null, which is the case during
                // CustomFactory.Create because the provider is assigned after SetFraction.
                RestoreDefaultAffiliation(group);

                // Infected groups get a lair finder, and other fractions have any existing one
                // removed.
                if (fraction == Fraction.Infected)
                {
                    group.LairFinder = _container.InstantiateComponent<LairFinder>(group.gameObject);
                    group.LairFinder.SetGroup(group);
                }
                else if (group.TryGetComponent(out LairFinder lairFinder))
                {
                    UnityEngine.Object.Destroy(lairFinder);
                    group.LairFinder = null;
                }
            }

            /// <summary>
            /// Applies the starting affiliations of the first draft in config whose fraction
            /// matches the group.
            /// </summary>
            private void RestoreDefaultAffiliation(IGroup group)
            {
                if (group.AffiliationProvider == null)
                    return;

                foreach (var groupDraft in _groupsConfig.GroupDrafts)
                {
                    if (groupDraft.Fraction == group.Fraction)
                    {
                        foreach (var affiliation in groupDraft.StartingAffiliation)
                        {
                            group.AffiliationProvider.Set(affiliation.Key, affiliation.Value);
                        }

                        break;
                    }
                }
            }

            private static int _index;

            private Transform GetParent(Fraction fraction)
            {
                return _container.DefaultParent.GetChild(fraction.ToString(), true);
            }
        }

        [UsedImplicitly]
        public class Factory : PlaceholderFactory<string, GroupDraft, Group>
        {
        }

        [UsedImplicitly]
        public class CustomFactory : IFactory<string, GroupDraft, Group>
        {
            private readonly DiContainer _container;
            [Inject] private SoundEffectsHandler _soundEffectsHandler;
            [Inject] private GroupsConfig _groupsConfig;
            [Inject] private FractionAssigner _fractionAssigner;

            public CustomFactory(DiContainer container) => _container = container;

            /// <summary>
            /// The order matters. The handlers are created before SetFraction, because it writes to
            /// the target selector. The affiliation provider exists before its change handler is
            /// wired. The icon is spawned before the final OnAffiliationChanged, which reads the
            /// pointer. The mouse handler comes from SetFraction before the click actions are
            /// registered.
            /// </summary>
            public Group Create(string id, GroupDraft draft)
            {
                LoadSound(draft);

                var group = _container.InstantiatePrefabForComponent<Group>(_groupsConfig.Prefab);
                group.Id = id;
                group.Draft = draft;

                group._scavengeHandler = new ScavengeHandler(group);
                group.FogOfWarHandler = new FogOfWarHandler(group);

                group._targetHandler = new TargetHandler(group);
                group._targetSelector = new TargetSelector(group);

                group._enemiesProvider = new EnemiesProvider(group);

                _fractionAssigner.SetFraction(group, draft.Fraction);


                group.AffiliationProvider = new AffiliationProvider(draft.StartingAffiliation);
                group.AffiliationProvider.OnAffiliationChange += group.OnAffiliationChanged;

                group.AudioChatter.SetGroupDraft(draft);
                group.PatrolRange = draft.patrolRange.AsWorldUnits(MapEssentials.Map.MetricUnits);

                group._targetHandler.OnTargetChanged += group.OnTargetChanged;

                group.InitializeStateMachine();
                group.SetIcon(draft.IconType, draft.SpecificViewLayerType);

                group.WeaponsHandler.Initialize();
                group.GearHandler.Initialize();

                group.GroupClickable.AddOnReleasedPrimaryAction(group.GroupMouseEventsHandler.OnReleasedPrimary);
                group.GroupClickable.AddOnReleasedSecondaryAction(group.GroupMouseEventsHandler.OnReleasedSecondary);

                group.OnAffiliationChanged();

                return group;
            }

            /// <summary>
            /// Horde chat and death clips are loaded per draft only for non-player fractions.
            /// </summary>
            private void LoadSound(GroupDraft groupDraft)
            {
                if (groupDraft.Fraction != Fraction.Player)
                {
                    _soundEffectsHandler.VoicesSfxHandler.LoadHordeTypeChats(groupDraft);
                    _soundEffectsHandler.VoicesSfxHandler.LoadHordeDieClips(groupDraft);
                }
            }
        }
        public GameInput.ClickableMonoBehaviour GroupClickable => _clickableMonoBehaviour;
        public StancesHandler StancesHandler => stancesHandler;

        /// <summary>
        /// Based on the lead character's avoid radius, scaled by 1.3. An empty group gives 0.
        /// </summary>
        public float ClearanceRadius
        {
            get
            {
                if (!IsEmpty())
                {
                    return Characters[0].Movement.Settings.AvoidRadius * 1.3f;
                }

                return 0;
            }
        }

        /// <summary>
        /// Both characters must be members. A missing one gives index -1 and the indexer throws.
        /// </summary>
        public void SwapTwoMembers(Character firstCharacter, Character secondCharacter)
        {
            int a = _characters.IndexOf(firstCharacter);
            int b = _characters.IndexOf(secondCharacter);
            _characters[a] = secondCharacter;
            _characters[b] = firstCharacter;
            OnCharactersSwaped?.Invoke();
        }


        /// <summary>
        /// Strictly closer than distance. Returns false when empty or when no water node is found.
        /// </summary>
        public bool InDistanceFromWater(float distance)
        {
            if (IsEmpty())
                return false;

            NNInfo nnInfo = PathfindingUtils.GetNearestOnWater(Position);
            if (nnInfo.node == null)
                return false;

            float distanceToWater = (nnInfo.position - Position).magnitude;
            return distanceToWater < distance;
        }

        [EventMethod("IsInZone")]
        public bool IsInZone(float distance)
        {
            if (!IsVisible())
                return false;
            if ((BuildingsController.MainHeadquarter.GetClosestEntrance(Position) - Position).magnitude < distance)
                return true;
            return IsAnyInRange(CollisionDetector.Gates, distance)
                   || IsAnyInRange(CollisionDetector.Towers, distance)
                   || IsAnyAdaptedBuildingInRange(distance);
        }

        public bool IsAnyAdaptedBuildingInRange(float range)
        {
            if (CollisionDetector.Buildings.Count == 0)
                return false;
            for (int i = 0; i < CollisionDetector.Buildings.Count; i++)
            {
                if (CollisionDetector.Buildings[i].IsAdapted())
                {
                    var building = CollisionDetector.Buildings[i];
                    var diff = Position - building.GetClosestEntrance(Position);
                    if (diff.magnitude < range)
                        return true;
                }
            }

            return false;
        }

        public bool IsAnyInRange(IReadOnlyList<ITargetable> enemyTargets, float range)
        {
            for (int i = 0; i < enemyTargets.Count; i++)
            {
                var target = enemyTargets[i];
                var diff = Position - target.Position;
                if (diff.magnitude < range)
                    return true;
            }

            return false;
        }

        public void MoveTo(Vector3 position)
        {
            Movement.MoveTo(position);
        }

        public void UpdateResourcesInGroup()
        {
            ResourcesUpdatedInGroup?.Invoke(this);
        }

        /// <summary>
        /// The &amp;&amp; binds first, so this reads as (vehicle trunk has it) or (group container
        /// has it).
        /// </summary>
        public bool HaveResourceInAnyContainer(ResourceID resourceId)
        {
            return VehicleHandler.Vehicle &&
                   VehicleHandler.Vehicle.Trunk.HasResource(resourceId) ||
                   ResourcesContainer.HasResource(resourceId);
        }

        public bool AnyMemberHasResourceInHand(ResourceID resourceId)
        {
            var haveResource = false;
            foreach (var character in _characters)
            {
                if (character.ResourceInHandModule.HaveResource(resourceId))
                {
                    haveResource = true;
                    break;
                }
            }

            return haveResource;
        }

        public bool HaveResourceInAnyContainerOrMemberHands(ResourceID resourceId)
        {
            return HaveResourceInAnyContainer(resourceId) || AnyMemberHasResourceInHand(resourceId);
        }

        /// <summary>
        /// The vehicle is destroyed at once, while the characters are removed on the next
        /// CustomUpdate.
        /// </summary>
        public void MarkToDestroySilence()
        {
            if (_vehicleHandler.HaveVehicle())
            {
                _vehicleHandler.DestroyAndReset();
            }

            _markToDestroySilence = true;
        }

        /// <summary>
        /// Decided from the lead character's movement. An empty group is never on expedition.
        /// </summary>
        public bool IsOnExpedition() => IsEmpty() == false && _characters[0].Movement.IsOnExpedition;

        public void AttackHq() => TargetHandler.SetTarget(BuildingsController.MainHeadquarter, false, true);

        public void MarkPatrolOrigin()
        {
            PatrolOrigin = Position;
        }

        /// <summary>
        /// Divides by the member count, so an empty group yields 0/0, which is NaN for float.
        /// </summary>
        public float GetAverageHp()
        {
            float sum = 0;
            for (int i = _characters.Count - 1; i >= 0; i--)
            {
                sum += _characters[i].Health.Hp;
            }

            return sum / _characters.Count;
        }

        public float GetAverageMaxHp()
        {
            float sum = 0;
            for (int i = _characters.Count - 1; i >= 0; i--)
            {
                sum += _characters[i].Health.MaxHp;
            }

            return sum / _characters.Count;
        }

        /// <summary>
        /// In HideState members are set underground and off the ground. Outside it they are set
        /// back on the ground.
        /// </summary>
        public void UpdateAnimationState()
        {
            var hidden = StateMachine.InState<HideState>();
            for (int i = _characters.Count - 1; i >= 0; i--)
            {
                _characters[i].AnimationController.HideUnderground(hidden);
                _characters[i].AnimationController.SetOnGround(!hidden);
            }
        }

        public void PlayDirtDigEffect()
        {
            for (int i = _characters.Count - 1; i >= 0; i--)
            {
                _characters[i].PlayDirtDigEffect();
            }
        }

        public bool CanBeAttacked()
        {
            return !StateMachine.InState(StateType.Hiding);
        }

        /// <summary>
        /// The Hiding state wins, then a lair finder's timing, and the weather flag is used only
        /// without a lair finder.
        /// </summary>
        public bool IsHiding()
        {
            if (StateMachine.InState(StateType.Hiding))
                return true;

            if (LairFinder)
                return LairFinder.TimeToHide();

            return !WeatherController.IsInfectedTimeToHide;
        }

        #region States

        /// <summary>
        /// Idle is the initial state. The inactive, exchange-inactive and hide states are
        /// registered for SetState.
        /// </summary>
        private void InitializeStateMachine()
        {
            StateMachine = new StateMachine(new IdleState(this));
            StateMachine.AddState(new InactiveState(this));
            StateMachine.AddState(new ExchangeInactiveState(this));
            StateMachine.AddState(new HideState(this));
        }

        public void SetInactiveState()
        {
            StateMachine.SetState<InactiveState>();
        }

        public void SetExchangeInactiveState()
        {
            StateMachine.SetState<ExchangeInactiveState>();
        }

        public void SetActiveState()
        {
            StateMachine.SetState<IdleState>();
        }

        #endregion

        #region EventMethods

        /// <summary>
        /// Matches the group's own id first, then any helping id.
        /// </summary>
        [EventMethod("HasId")]
        public bool HasId(string id)
        {
            if (Id == id)
                return true;

            if (HelpingIds.Count == 0)
                return false;

            foreach (var helpingId in HelpingIds)
            {
                if (helpingId == id)
                {
                    return true;
                }
            }

            return false;
        }

        [EventMethod("IsInState", typeof(Group), nameof(IsInStateOptimized))]
        public bool IsInState(StateType stateType) => StateMachine.InState(stateType);

        /// <summary>
        /// Fast path for the event system. The first parameter's string is mapped to a StateType
        /// through a fixed table, and any unknown name throws.
        /// </summary>
        private void IsInStateOptimized(EventMethod.Parameter[] parameters, EventMethod.WrappedBool result)
        {
            result.Value = IsInState(GetStateFromString(parameters[0].Value));
        }

        private StateType GetStateFromString(string value)
        {
            return value switch
            {
                "Climb" => StateType.Climb,
                "Hiding" => StateType.Hiding,
                "Idle" => StateType.Idle,
                "Inactive" => StateType.Inactive,
                "ExchangeInactive" => StateType.ExchangeInactive,
                "InWater" => StateType.InWater,
                _ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
            };
        }

        [EventMethod("BelongsToFraction")]
        public bool BelongsToFraction(Fraction fraction) => Fraction == fraction;

        [EventMethod("IsInBuildingWithMarker")]
        public bool IsInBuildingWithMarker(string markerId) =>
            Enterable is Building building && building.HasMarker(markerId);

        [EventMethod("IsGroupType")]
        public bool IsGroupType(string type) => Draft != null && Draft.name == type;

        #endregion

        /// <summary>
        /// Reads the lead character, so the group must not be empty.
        /// </summary>
        public float GetSpeed() => Characters[0].Movement.MaxSpeed;

        private bool _markToDestroySilence;


        /// <summary>
        /// The target order is the other group's trunk then its container when it drives, and only
        /// its container otherwise. This group's trunk gives first, then its own container, and the
        /// shared ref maxAmount caps the combined total.
        /// </summary>
        public void TransferResources(IResourcesHolder to, ResourceID[] resourceID, ref int maxAmount)
        {
            ResourcesContainer[] containers = {to.ResourcesContainer, null};

            if (to is Group group1)
            {
                if (group1.VehicleHandler.HaveVehicle())
                {
                    containers[0] = group1.VehicleHandler.Vehicle.Trunk;
                    containers[1] = to.ResourcesContainer;
                }
            }

            if (VehicleHandler.HaveVehicle())
            {
                VehicleHandler.Vehicle.Trunk.TransferResources(containers, resourceID, ref maxAmount);
            }

            ResourcesContainer.TransferResources(containers, resourceID, ref maxAmount);
        }

        /// <summary>
        /// Only announces the death through a signal. Removing characters is handled elsewhere.
        /// </summary>
        public void Die(bool silentDeath, IGroup killedBy)
        {
            _signalBus.Fire(new GroupDiedSignal(this, silentDeath, killedBy));
        }
    }
}
