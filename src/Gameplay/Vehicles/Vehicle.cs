/*
 * Models a map vehicle that is either abandoned or driven by a player or other group, and keeps
 * its health, fuel tank, resource trunk, repair job, floating pointer icon and click handling in
 * step. Zenject fills the injected fields and then calls Constructor, which builds the fuel,
 * health and trunk objects, spawns the pointer and wires all event handlers; most later methods
 * rely on that pointer existing. While owned, Update drives movement, burns fuel by distance and
 * refuels near a stockroom. Ownership changes go through AssignOwner, and a repair runs from
 * InitRepairWork until the repair work raises OnDone or OnDeleted, which lands in HandleRepairEnd.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Audio;
using Controllers;
using Controllers.Dragging.Strategies;
using Controllers.Time;
using Controllers.Weather;
using Core;
using Data.Resorces;
using Expedition;
using Gameplay.Buildings;
using Gameplay.Core.EnterableSystem;
using Gameplay.GameResources;
using Gameplay.MapLayers;
using Gameplay.Notifications;
using Gameplay.ObjectsSearching;
using Gameplay.Units;
using Gameplay.Units.Characters;
using Gameplay.Units.Icons;
using Gameplay.Units.Movements.Paths;
using Gameplay.Units.Orders;
using Gameplay.Units.Player;
using Gameplay.Units.Player.Workers.WorkSystem;
using Gameplay.Units.Player.Workers.WorkSystem.Signals;
using Gameplay.Vehicles;
using Gameplay.Vehicles.Collision;
using GameInput;
using GameInput.Interfaces;
using JetBrains.Annotations;
using JutsuGamesConfig;
using Serialization.Data;
using UI.InfoPanels;
using UI.MapIcons;
using UnityEngine;
using UnityEngine.Serialization;
using Zenject;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Gameplay.Units.Movements;

namespace Gameplay.Vehicles
{
    /// <summary>
    /// Implements the click, search and notification interfaces so that the input, search and
    /// notification systems can treat a vehicle like any other selectable map object.
    /// </summary>
    public class Vehicle : ExtendedMonoBehavior, IClickable, ISearchableObject, INotificationSource
    {
        /// <summary>
        /// Shader property IDs are looked up once per type, so the colour and blood-splat updates
        /// below do not hash property names every call.
        /// </summary>
        private static readonly int HueID = Shader.PropertyToID("_Hue");
        private static readonly int ColorBrightnessID = Shader.PropertyToID("_ColorBrightness");
        private static readonly int SaturationID = Shader.PropertyToID("_Saturation");
        private static readonly int ColorID = Shader.PropertyToID("_Color");
        private static readonly int BloodSplatsID = Shader.PropertyToID("_BloodSplatIntensity");

        [SerializeField] private Units.Movements.Movement _movement;
        [SerializeField] private Renderer _renderer;
        [SerializeField] private VehicleData _data;
        [SerializeField] private Renderer _highlightRenderer;
        [SerializeField] private Bounds _meshBounds;
        /// <summary>
        /// Entrance transforms, returned as world positions by GetEntrances.
        /// </summary>
        [SerializeField] private Transform[] _entrances;
        [SerializeField] private GameObject[] _lights;
        [SerializeField] private VehicleChatter _vehicleChatter;
        [SerializeField] private ViewLayersChangeHandler viewLayersChangeHandler;
        [SerializeField] private GameObject _vehicleShadow;
        [SerializeField] private VehicleInRepairIcon _repairWorkIcon;

        [Inject] private StockroomsController _stockroomsController;
        [Inject] private EconomyConfig _economyConfig;
        [Inject] private ResourcesDataContainer _resourcesDataContainer;
        [Inject] private GroupIconsPool _groupIconsPool;
        [Inject] private Units.SquadsController _squadsController;
        [Inject] private VehiclesController _vehiclesController;
        [Inject] private ViewLayersController _viewLayersController;
        [Inject] private SoundEffectsHandler _soundEffectsHandler;
        [Inject] private GameKeysController _gameKeysController;
        [Inject] private IdProvider _idProvider;
        [Inject] private Notificator _notificator;

        [InjectAttribute]
        public Collision.VehiclesConfig VehiclesConfig { get; private set; }

        public event Action<float> OnRecoveryChange;
        public event Action<bool> OnHasDriverChange;
        public event Action OnClicked;
        public event Action<Vehicle> OnRepairEnd;
        public event Action<Group> OnOwnerChanged;

        /// <summary>
        /// Progress of the repair job, written by SetRecoveryProgress and reset to zero by
        /// MarkBroken.
        /// </summary>
        public float ProgressOfTakingVehicle { get; private set; }
        public float CurrentAmmoCapacity { get; private set; }
        public bool IsDiscovered { get; private set; }
        public float ColorHue { get; set; }
        public float ColorBrightness { get; set; }
        public float ColorSaturation { get; set; }
        /// <summary>
        /// Counts collisions with objects that react to vehicles; OnCollision uses it to scale the
        /// blood-splat shader value.
        /// </summary>
        public float HitCounter { get; set; }
        /// <summary>
        /// One-shot flag: MoveRequested clears it after using it to turn off road penalties for a
        /// single path request.
        /// </summary>
        public bool DriveOffRoad { get; set; }
        public bool HasDriver { get; private set; }
        public bool IsWaiting { get; set; }
        public Group Owner { get; private set; }

        public const float BuildingParkingRadius = 6f;

        public VehicleData Data => _data;
        public Units.Movements.Movement Movement => _movement;
        public Units.Health Health { get; private set; }
        public VehicleFuel Fuel { get; private set; }
        public ResourcesContainer Trunk { get; private set; }
        public VehicleRepairWork RepairWork => _repairWork;
        public int MaxFuelCapacity => _data.FuelTankCapacity;
        public float AmmoCapacity => _data.AmmoCapacity;
        /// <summary>
        /// A vehicle counts as abandoned whenever no group owns it, so AssignOwner(null) makes it
        /// abandoned again.
        /// </summary>
        public bool IsAbandoned => Owner == null;

        public VehicleStates VehicleState { get; private set; }
        /// <summary>
        /// Matches the priority that InitializeClickable sets on the pointer's clickable component.
        /// </summary>
        public int ClickPriority => 4;
        public VehicleChatter VehicleChatter => _vehicleChatter;
        
        private ClickableMonoBehaviour Clickable { get; set; }
        public Vector3 Position => Movement.Position;

        /// <summary>
        /// Matches either this instance's own Id or the data-defined type id, so a search can hit
        /// one specific vehicle or any vehicle of that type.
        /// </summary>
        public bool HasId(string id)
        {
            if (Id == id)
            {
                return true;
            }

            return Data.GetId() == id;
        }

        public string Type => Data.GetId();
        public IReadOnlyList<Character> LivingCitizens => null;
        public WorkBase CurrentWork => _repairWork;

        public string Id { get; private set; }

        protected MaterialPropertyBlock _materialPropertyBlock;

        private SignalBus _signalBus;
        private VehiclePointer _vehiclePointer;
        private VehicleRepairWork _repairWork;

        /// <summary>
        /// Zenject injection method; the call order matters because MarkRecoverable,
        /// OnLayersChange, Unhighlight and InitializeClickable all use _vehiclePointer, so
        /// SpawnPointer must run before them.
        /// </summary>
        [Inject]
        private void Constructor(GroupIconsPool groupIconsPool, SignalBus signalBus, WeatherController weatherController)
        {
            UpdateMovementStats();

            // The tank and the health pool are sized from the vehicle data; Health must exist
            // before OnAbandon or UpdateMaxSpeed read it.
            Fuel = new VehicleFuel(_data.FuelTankCapacity);
            Fuel.OnFuelEmpty += FuelEmpty;

            Health = new Units.Health(_data.Hp);
            // Moves the movement component onto the spawn position so that pathing starts from
            // where the object was placed.
            InstantiateVehicleObject();
            ChangeColor();
            _signalBus = signalBus;
            SpawnPointer(groupIconsPool);

            HitCounter = 0;
            Trunk = new ResourcesContainer(_data.ResourcesCapacity);
            Trunk.SetDragStyle(DragStyle.Placing);
            Trunk.OnResourcesUpdated += OnResourcesInTrunkUpdated;

            MarkRecoverable();
            _movement.OnDestinationReached += OnDestinationReached;
            Health.OnHealthUpdated += UpdateMaxSpeed;
            Health.OnHealthSubtracted += HealthSubtracted;

            _viewLayersController.OnLayersUpdated += OnLayersChange;
            // Applied once by hand so the pointer matches whatever layers are already active, not
            // only after the next layer change.
            OnLayersChange(ViewLayersController.ViewLayersData);

            _vehicleChatter.InitVehicleChatter(_data.GetVehicleType(), _data.MAXSpeed, VehiclesConfig, _soundEffectsHandler, transform);
            _movement.OnDestinationReached += _vehicleChatter.VehicleStopped;

            viewLayersChangeHandler.Construct(_viewLayersController);
            viewLayersChangeHandler.SetOutsideEnableStatus(false);

            // A new vehicle starts invisible, unlit and without a shadow until DiscoverVehicle or
            // Show turns it on.
            _renderer.enabled = false;
            TurnOffLights();
            _vehicleShadow.SetActive(false);
            Unhighlight();
            InitializeClickable();
            _movement.AddWeatherController(weatherController);

            _repairWorkIcon.gameObject.SetActive(false);
            _repairWorkIcon.Init(this);
        }

        public void ShowNotification(NotificationType notificationType, ResourceID resourceID)
        {
            if (_repairWorkIcon != null) _repairWorkIcon.ShowNotification(notificationType, resourceID);
        }

        public bool IsStockroom()
        {
            return false;
        }

        /// <summary>
        /// Plays the pointer's damage animation, scaled by the remaining health as a 0..1 fraction.
        /// </summary>
        private void HealthSubtracted(SubtractionHpReason subtractionHpReason, float f)
        {
            _vehiclePointer.Animator.PlayDamaged(Health.GetHealthAmount01());
        }

        /// <summary>
        /// Takes a pooled vehicle pointer, parents it to this vehicle, gives it the data's icons
        /// and a gray colour, and starts it hidden; Billboard.Stackable is set false here and
        /// restored to true before the pointer goes back to the pool.
        /// </summary>
        private void SpawnPointer(GroupIconsPool groupIconsPool)
        {
            _vehiclePointer = (VehiclePointer)groupIconsPool.Spawn(GroupIconType.Vehicle);
            _vehiclePointer.SetVehicle(this);
            _vehiclePointer.transform.SetParent(transform, false);
            _vehiclePointer.SetIcon(_data.GroupIcons.iconSprite, _data.GroupIcons.smallIconSprite);
            _vehiclePointer.SetColor(Color.gray);
            _vehiclePointer.SetIndoorsState(false);
            _vehiclePointer.SetWeaponIconState(false);
            _vehiclePointer.Hide();
            _vehiclePointer.Billboard.Stackable = false;
            _vehiclePointer.SetGroup(Owner);
        }

        /// <summary>
        /// Undoes the subscriptions made in Constructor and returns the pointer to the pool,
        /// restoring the Stackable flag that SpawnPointer changed.
        /// </summary>
        protected override void OnDestroyExplicitly()
        {
            _movement.OnDestinationReached -= OnDestinationReached;
            _viewLayersController.OnLayersUpdated -= OnLayersChange;
            Health.OnHealthUpdated -= UpdateMaxSpeed;
            _movement.OnDestinationReached -= _vehicleChatter.VehicleStopped;
            _vehiclePointer.Billboard.Stackable = true;
            _groupIconsPool.Despawn(_vehiclePointer);
            Fuel.OnFuelEmpty -= FuelEmpty;
            Fuel.Dispose();
            Trunk.OnResourcesUpdated -= OnResourcesInTrunkUpdated;
        }

        /// <summary>
        /// The clickable component is added to the pointer's object only once, so a repeated call
        /// reuses it and only re-sets priority and the release handler.
        /// </summary>
        private void InitializeClickable()
        {
            if (Clickable == null)
            {
                Clickable = _vehiclePointer.ClickableMonoBehaviour.gameObject.AddComponent<ClickableCenterableMonoBehaviour>();
            }

            Clickable.SetClickPriority(4);
            Clickable.AddOnReleasedPrimaryAction(OnReleasedPrimary<ICursor>);
        }

        private void UpdateMovementStats()
        {
            Movement.MaxSpeed = Data.MAXSpeed;
            Movement.Acceleration = Data.Acceleration;
        }

        /// <summary>
        /// Moves one frame's worth of fuel (refuelSpeed * GameplayDeltaTime) from the shared
        /// stockroom container into the tank, only if that much fuel exists in total and the
        /// nearest stockroom is within refuelRange.
        /// </summary>
        private void TryRefuel()
        {
            var stockroomContainer = _stockroomsController.Container;
            if (!stockroomContainer.HasEnoughResource(ResourceID.res_fuel, VehiclesConfig.refuelSpeed * TimeController.GameplayDeltaTime))
            {
                return;
            }

            var nearestStockroom = _stockroomsController.GetNearestStockroom(transform.position);
            if (nearestStockroom == null)
            {
                return;
            }
        
            // Squared distances are compared, so no square root is taken; with refuelRange 10, a
            // stockroom 12 units away gives 144 > 100 and refuelling is skipped.
            if ((nearestStockroom.Position - transform.position).sqrMagnitude > VehiclesConfig.refuelRange * VehiclesConfig.refuelRange)
            {
                return;
            }

            var wasEmpty = Fuel.IsEmpty;
        
            stockroomContainer.RemoveResource(ResourceID.res_fuel, VehiclesConfig.refuelSpeed * TimeController.GameplayDeltaTime);
            Fuel.AddFuel(VehiclesConfig.refuelSpeed * TimeController.GameplayDeltaTime);
            
            // If the stockroom is left with a positive amount smaller than one frame's worth, that
            // rest is removed; it never reaches the tank.
            if (stockroomContainer.GetResourceQuantity(ResourceID.res_fuel) > 0 
                && stockroomContainer.GetResourceQuantity(ResourceID.res_fuel) < VehiclesConfig.refuelSpeed * TimeController.GameplayDeltaTime)
            {
                stockroomContainer.RemoveResource(ResourceID.res_fuel, stockroomContainer.GetResourceQuantity(ResourceID.res_fuel));
            }

            // FuelEmpty capped the top speed, so when the tank was empty before this transfer the
            // speed is worked out again from health and the new fuel state.
            if (wasEmpty)
            {
                UpdateMaxSpeed();
            }
        }

        /// <summary>
        /// Starts a repair job, subscribes to its end and progress events, switches to InRepair and
        /// swaps the normal pointer for the repair icon; isDisplayed sets whether the icon's
        /// selection ring starts visible.
        /// </summary>
        public void InitRepairWork(bool isDisplayed)
        {
            _repairWork = new VehicleRepairWork(this, _stockroomsController, _signalBus);
            _repairWork.ActivateWorkplace();
            SetRecoveryProgress(0);
            _repairWork.OnDone += HandleRepairEnd;
            _repairWork.OnDeleted += HandleRepairEnd;
            _repairWork.OnProgressUpdated += SetRecoveryProgress;
            SetState(VehicleStates.InRepair);

            _vehiclePointer.Hide();
            _repairWorkIcon.SetActivateState(true);
            _repairWorkIcon.UpdateProgressRing(_repairWork.Progress);
            _repairWorkIcon.ChangeSelectionRingVisibility(isDisplayed);
            _notificator.AddSource(this);
        }

        public void AssignWorkers()
        {
            // The worker count sent is the data's MaxRepairWorkers clamped between 0 and the
            // economy limit; for example MaxRepairWorkers 5 with a limit of 3 asks for 3.
            var maxAutoAssignWorkers = _economyConfig.maxAutoAssignWorkers;
            _signalBus.Fire(new AssignWorkersSignal(_repairWork, Mathf.Clamp(_data.MaxRepairWorkers, 0, maxAutoAssignWorkers)));
        }

        /// <summary>
        /// Handles both a finished and a deleted repair job: unsubscribes, drops the job, and picks
        /// the state from the health now left.
        /// </summary>
        private void HandleRepairEnd(WorkBase work)
        {
            _repairWork.OnDone -= HandleRepairEnd;
            _repairWork.OnDeleted -= HandleRepairEnd;
            _repairWork.OnProgressUpdated -= SetRecoveryProgress;

            _repairWork = null;
            // With minimalHpPercentForDamagedState 25, a vehicle at 0.3 health gives 30 >= 25 and
            // becomes Recovered, while 0.2 health gives 20 and becomes BrokenDown.
            if (Health.GetHealthAmount01() * 100 >= VehiclesConfig.minimalHpPercentForDamagedState)
            {
                SetState(VehicleStates.Recovered);
            }
            else
            {
                SetState(VehicleStates.BrokenDown);
            }
            if (ViewLayersController.ViewLayersData.IsSpecificLayerActive(SpecificViewLayerType.VehiclesIconLayer))
            {
                _vehiclePointer.Show();
            }

            _repairWorkIcon.SetActivateState(false);

            OnRepairEnd?.Invoke(this);

            // If the repair panel is open for this vehicle, ShowInfoPanel finds it and closes it
            // while unhighlighting the vehicle, since the state is no longer InRepair.
            if (MonoBehaviourSingleton<InfoPanelController>.Instance.CurrentDisplayedPanel is VehicleInRepairPanel infoPanel && infoPanel.GetCurrentVehicle() == this)
            {
                ShowInfoPanel();
            }

            _notificator.RemoveSource(this);
        }

        /// <summary>
        /// Called by the repair job's OnProgressUpdated as well as directly; it stores the value,
        /// raises OnRecoveryChange and moves the progress ring only while the repair icon is
        /// active.
        /// </summary>
        public void SetRecoveryProgress(float progress)
        {
            ProgressOfTakingVehicle = progress;
            OnRecoveryChange?.Invoke(progress);
            if (_repairWorkIcon.gameObject.activeSelf)
            {
                _repairWorkIcon.UpdateProgressRing(progress);
            }
        }

        public void SetNextMoveOffroad()
        {
            DriveOffRoad = true;
        }

        public void StopMoving()
        {
            _movement.StopMoving();
        }

        /// <summary>
        /// Works only for a parked vehicle with fuel, moving tank fuel into the trunk as far as the
        /// trunk has room.
        /// </summary>
        public void PourFuelToTrunk()
        {
            if (!Fuel.IsEmpty && !Movement.IsMoving())
            {
                if (Trunk.HasEnoughSpace(ResourceID.res_fuel, Fuel.FuelQuantity))
                {
                    Trunk.AddResource(ResourceID.res_fuel, Fuel.FuelQuantity);
                    Fuel.SubtractFuel(Fuel.FuelQuantity);
                }
                else
                {
                    // The fuel is subtracted before AddResource, so both SpaceLeftFor calls read
                    // the same free space, taken before the trunk fills.
                    Fuel.SubtractFuel(Trunk.SpaceLeftFor(ResourceID.res_fuel));
                    Trunk.AddResource(ResourceID.res_fuel, Trunk.SpaceLeftFor(ResourceID.res_fuel));
                }
            }
        }

        /// <summary>
        /// Runs once: the first call makes the vehicle visible and shows the pointer when the
        /// vehicle icon layer is active; later calls do nothing.
        /// </summary>
        public virtual void DiscoverVehicle()
        {
            if (!IsDiscovered)
            {
                var showPointer = ViewLayersController.ViewLayersData.IsSpecificLayerActive(SpecificViewLayerType.VehiclesIconLayer);
                IsDiscovered = true;
                _renderer.enabled = true;
                _vehicleShadow.SetActive(true);
                if (showPointer)
                {
                    _vehiclePointer.Show();
                }
            }
        }

        public virtual void Show()
        {
            _renderer.enabled = true;
            _vehicleShadow.SetActive(true);
            _highlightRenderer.gameObject.SetActive(true);
            // Owned vehicles turn their lights back on through the owner's lights controller,
            // which checks the time of day; Hide turns lights off without that check.
            if (Owner != null) Owner.LightsController.TurnOnVehicleLightsWithTimeOfDayCheck();
        }

        public virtual void Hide()
        {
            _renderer.enabled = false;
            TurnOffLights();
            _vehicleShadow.SetActive(false);
            _highlightRenderer.gameObject.SetActive(false);
        }

        /// <summary>
        /// Returns the trunk's crate count, not the summed quantity of its resources.
        /// </summary>
        public int GetResourcesAmount()
        {
            return Trunk.GetCratesCount();
        }

        /// <summary>
        /// A null group makes the vehicle abandoned; any other group takes it, and Owner is set
        /// only after the branch, so the code inside still sees the previous owner.
        /// </summary>
        public virtual void AssignOwner(Group group)
        {
            if (group == null)
            {
                OnAbandon();
            }
            else
            {
                // When a different group takes the vehicle, the old owner's waiting-vehicle
                // reference is cleared so that both groups do not claim it.
                if (Owner != null && Owner != group)
                {
                    Owner.VehicleHandler.VehicleWaiting = null;
                    IsWaiting = false;
                }

                if (VehicleState == VehicleStates.BrokenDown)
                {
                    // A broken-down vehicle gets back the damaged-state threshold as HP; for Hp
                    // 200 and a threshold of 25 this adds 50 HP.
                    Health.AddHp(_data.Hp * VehiclesConfig.minimalHpPercentForDamagedState * 0.01f);
                }

                SetState(VehicleStates.Recovered);
                _vehiclesController.TakeVehicle(this);
                _vehicleChatter.PlayEngineSound();
                _vehiclePointer.Hide();
            }

            Owner = group;
            OnOwnerChanged?.Invoke(Owner);
        }

        public void SetState(VehicleStates state)
        {
            VehicleState = state;
            UpdatePointer();
        }

        /// <summary>
        /// Ignored for abandoned vehicles; Alt or a pending DriveOffRoad turns off the road
        /// penalties for this path, and the flag is then cleared.
        /// </summary>
        public void MoveRequested(PathFinder pathFinder)
        {
            if (Owner == null)
            {
                return;
            }

            if (_gameKeysController.IsAltPressed || DriveOffRoad)
            {
                pathFinder.UsePenalties = false;
                DriveOffRoad = false;
            }
            else //ekipa ma być lekko preferować poruszanie się po drogach
            {
                pathFinder.UsePenalties = true;
            }

            _vehicleChatter.PlayAccelerationSound();
        }

        /// <summary>
        /// Fuel in the other container first tops up the tank if it is not full, then whatever is
        /// left goes into the trunk.
        /// </summary>
        public void AddToTrunkFromContainer(ResourcesContainer otherContainer)
        {
            if (otherContainer.HasResource(ResourceID.res_fuel))
            {
                if (!Fuel.IsFull)
                {
                    RefillFuelFromContainer(otherContainer);
                }
            }

            Trunk.AddFromContainer(otherContainer);
        }

        /// <summary>
        /// Container fuel is counted in units, each worth GetTrueMaxQuantity tank fuel; for
        /// example, 2 units at 50 each give 100, and with a 200 tank holding 150 the 50 missing is
        /// less, so 1 unit is removed and 50 fuel is added.
        /// </summary>
        private void RefillFuelFromContainer(ResourcesContainer otherContainer)
        {
            if (otherContainer.GetResourceQuantity(ResourceID.res_fuel) * ResourceID.res_fuel.GetTrueMaxQuantity() <
                Fuel.FuelCapacity - Fuel.FuelQuantity)
            {
                Fuel.AddFuel(otherContainer.GetResourceQuantity(ResourceID.res_fuel) * ResourceID.res_fuel.GetTrueMaxQuantity());
                otherContainer.RemoveResource(ResourceID.res_fuel, otherContainer.GetResourceQuantity(ResourceID.res_fuel));
            }
            else
            {
                otherContainer.RemoveResource(ResourceID.res_fuel,
                    (Fuel.FuelCapacity - Fuel.FuelQuantity) / ResourceID.res_fuel.GetTrueMaxQuantity());
                Fuel.AddFuel(Fuel.FuelCapacity - Fuel.FuelQuantity);
            }

            // Speed is recomputed because the fuel state may have left the empty state that
            // FuelEmpty capped.
            UpdateMaxSpeed();
        }

        /// <summary>
        /// Reacts only when the owner group itself has arrived along a path at a Building or an
        /// expedition tile: at a building the group leaves the vehicle waiting, and at a tile it
        /// drives the vehicle in.
        /// </summary>
        private void OnDestinationReached()
        {
            if (!Owner.Movement.HasReachedDestination())
            {
                return;
            }
            if (Owner.Movement.PathFinder.CurrentPath == null)
            {
                return;
            }

            IEnterable enterable = Owner.Movement.EnterableTarget;
            if (!(enterable is Building) && !(enterable is ExpeditionTilerTile))
            {
                return;
            }

            if (enterable is Building)
            {
                Owner.VehicleHandler.LeaveWaitingVehicle();
                return;
            }

            Owner.VehicleHandler.EnterVehicleToEnterable();
        }

        /// <summary>
        /// Puts the abandoned pointer back into use: a progress bar showing the tank level as a
        /// 0..1 fraction, the current status, recomputed speed, no driver, and the pointer shown if
        /// the vehicle icon layer is active.
        /// </summary>
        private void OnAbandon()
        {
            _vehiclePointer.SetProgress(Fuel.FuelQuantity / Fuel.FuelCapacity);
            _vehiclePointer.ShowProgressBar();
            UpdatePointer();
            UpdateMaxSpeed();
            Unhighlight();
            SetHasDriverStatus(false);
            if (ViewLayersController.ViewLayersData.IsSpecificLayerActive(SpecificViewLayerType.VehiclesIconLayer))
            {
                _vehiclePointer.Show();
            }

            Unhighlight();
        }

        public void SetHasDriverStatus(bool status)
        {
            HasDriver = status;
            OnHasDriverChange?.Invoke(HasDriver);
        }

        private void InstantiateVehicleObject()
        {
            _movement.Teleport(transform.position);
        }

        /// <summary>
        /// The pointer is shown only for discovered, abandoned vehicles that are not in repair, and
        /// is always hidden when the vehicle icon layer turns off.
        /// </summary>
        private void OnLayersChange(ViewLayersData layersData)
        {
            if (layersData.IsSpecificLayerActive(SpecificViewLayerType.VehiclesIconLayer))
            {
                if (IsDiscovered && IsAbandoned && VehicleState != VehicleStates.InRepair)
                {
                    _vehiclePointer.Show();
                }
            }
            else
            {
                _vehiclePointer.Hide();
            }
        }

        /// <summary>
        /// Only owned vehicles react; the hit object is told about the collision, and the first 10
        /// hits raise the blood-splat value on an ease-out curve 1 - (1 - n/10)^3.
        /// </summary>
        private void OnCollision(Collider col)
        {
            if (IsAbandoned)
            {
                return;
            }

            var component = col.GetComponent<ICanCollideWithVehicle>();
            if (component == null)
            {
                return;
            }

            component.OnCollidedWithVehicle(this);
        
            HitCounter++;
            if (HitCounter > 10)
            {
                return;
            }

            // For example, hit 1 gives 1 - 0.9^3 = 0.271, hit 5 gives 0.875, and hit 10 gives 1;
            // later hits return early, so the value stays at 1.
            float value = 1f - Mathf.Pow(1f - HitCounter / 10f, 3f);
            _renderer.material.SetFloat(BloodSplatsID, value);
        }

        /// <summary>
        /// Uses the trigger-stay path, so any fog tile side the vehicle rests in is hidden on every
        /// physics step while it overlaps.
        /// </summary>
        private void OnCollisionWithFog(Collider col)
        {
            col.TryGetComponent<FogTileSide>(out var tileSide);
            if (tileSide == null) return;
            tileSide.HideTileWithSide();
        }

        /// <summary>
        /// In repair, selection is shown by the repair icon's ring; otherwise the outside view
        /// handler and the pointer icon show it.
        /// </summary>
        public void Highlight()
        {
            if (VehicleState == VehicleStates.InRepair)
            {
                _repairWorkIcon.ChangeSelectionRingVisibility(true);
                return;
            }

            viewLayersChangeHandler.SetOutsideEnableStatus(true);
            _vehiclePointer.HighlightIcon();
        }

        public void Unhighlight()
        {
            if (VehicleState == VehicleStates.InRepair)
            {
                _repairWorkIcon.ChangeSelectionRingVisibility(false);
                return;
            }

            viewLayersChangeHandler.SetOutsideEnableStatus(false);
            _vehiclePointer.UnhighlightIcon();
        }

        public void SetAmmoCapacity(float value)
        {
            CurrentAmmoCapacity = value;
        }

        internal void SetName(string v)
        {
        }

        /// <summary>
        /// Clicks on undiscovered vehicles are ignored; OnClicked fires for the rest, abandoned
        /// vehicles toggle their info panel, and owned ones pass the click to the owner group's
        /// mouse handler.
        /// </summary>
        public void OnReleasedPrimary<T>(T cursor) where T : ICursor
        {
            if (!IsDiscovered)
            {
                return;
            }

            OnClicked?.Invoke();
            if (IsAbandoned)
            {
                ShowInfoPanel();
                return;
            }

            Owner.GroupMouseEventsHandler.OnReleasedPrimary(cursor);
        }

        /// <summary>
        /// A right-click on an abandoned, discovered vehicle outside repair orders a selected squad
        /// to take it; owned vehicles pass it to the owner group.
        /// </summary>
        public void OnReleasedSecondary<T>(T cursor) where T : ICursor
        {
            if (!IsDiscovered || VehicleState == VehicleStates.InRepair)
            {
                return;
            }

            if (IsAbandoned)
            {
                TakeVehicleBySquad();
                return;
            }
            
            Owner.GroupMouseEventsHandler.OnReleasedSecondary(cursor);
        }

        /// <summary>
        /// The loop starts at the last selected squad and breaks after one order, so only that
        /// squad receives the TakeVehicleOrder.
        /// </summary>
        private void TakeVehicleBySquad()
        {
            for (int i = SquadsController.SelectedSquadsCount - 1; i >= 0; i--)
            {
                _squadsController.GetSelectedSquad(i).OrdersHandlers.GiveOrder(new TakeVehicleOrder(this));
                break;
            }
        }

        /// <summary>
        /// Abandoned vehicles skip all per-frame work, including movement updates and fuel use.
        /// </summary>
        public virtual void Update()
        {
            if (Owner == null)
            {
                return;
            }

            _movement.CustomUpdate();
            
            if (_movement.NormalizedSpeed > 0.01f)
            {
                _vehicleChatter.SetVehicleVelocity(_movement.Velocity.magnitude);
                if (Owner != null && Owner.Fraction == Fraction.Player)
                {
                    if (Fuel.IsEmpty && Trunk.HasResource(ResourceID.res_fuel))
                    {
                        RefillFuelFromContainer(Trunk);
                    }

                    // Fuel used equals the distance covered this frame times the rate per world
                    // unit; with FuelPer100WorldUnits 10, speed 5 and delta 0.2, it subtracts 0.1
                    // * 0.2 * 5 = 0.1.
                    Fuel.SubtractFuel((_data.FuelPer100WorldUnits / 100f) * TimeController.GameplayDeltaTime * Movement.Velocity.magnitude);
                }
            }

            if (!Fuel.IsFull && !Movement.IsMoving() && Owner != null && Owner.Fraction == Fraction.Player)
            {
                TryRefuel();
            }

            // If the group is inside an enterable but is now aiming at another target, the vehicle
            // is driven out first.
            if (Owner != null && Owner.IsInsideEnterable() && Owner.Movement.EnterableTarget != Owner.Enterable)
            {
                Owner.VehicleHandler.ExitVehicleFromEnterable();
            }
        }

        /// <summary>
        /// Each data resource is scaled by the missing health fraction and rounded up, so any
        /// damage costs at least 1 of each listed resource; for example 40 metal at 0.75 health
        /// costs 10, at 0.99 health costs 1, and at full health the entry is left out.
        /// </summary>
        public Dictionary<ResourceID, int> GetRepairCost()
        {
            var repairCost = new Dictionary<ResourceID, int>();
            if (_data == null)
            {
                // Without vehicle data a fixed 30 metal base is used, rounded to nearest; at 0.4
                // health that is 30 * 0.6 = 18.
                repairCost.Add(ResourceID.res_metal, Mathf.RoundToInt(30 * (1 - Health.GetHealthAmount01())));
                return repairCost;
            }

            for (int i = 0; i < _data.MaxRepairResources.Length; i++)
            {
                var amount = Mathf.CeilToInt(_data.MaxRepairResources[i].amount * (1 - Health.GetHealthAmount01()));
                if (amount > 0)
                {
                    repairCost.Add(_data.MaxRepairResources[i].resourceId, amount);
                }
            }

            return repairCost;
        }

        /// <summary>
        /// Scales the full repair time by the missing health; 60 seconds at 0.5 health gives 30,
        /// and without data it returns 50.
        /// </summary>
        public float GetRepairTime()
        {
            if (_data == null)
            {
                return 50;
            }
            return _data.FullRepairTime * (1 - Health.GetHealthAmount01());
        }

        /// <summary>
        /// Called by the fuel tank when it runs dry: caps speed at the no-fuel limit and stops the
        /// engine sound.
        /// </summary>
        private void FuelEmpty()
        {
            Movement.MaxSpeed = VehiclesConfig.NoFuelMaxVelocityInKmh;
            _vehicleChatter.StopEngineSound();
        }

        /// <summary>
        /// Trigger entry handles vehicle hits once per contact, while trigger stay below handles
        /// fog every step.
        /// </summary>
        private void OnTriggerEnter(Collider other)
        {
            OnCollision(other);
        }

        private void OnTriggerStay(Collider other)
        {
            OnCollisionWithFog(other);
        }

        private void OnMouseEnter()
        {
            if (VehicleState == VehicleStates.InRepair)
            {
                _repairWorkIcon.HandleMouseEnter();
            }
        }

        private void OnMouseExit()
        {
            if (VehicleState == VehicleStates.InRepair)
            {
                _repairWorkIcon.HandleMouseExit();
            }
        }

        /// <summary>
        /// Prepares a pre-placed abandoned vehicle: gives it an Id if it has none, draws its
        /// starting fuel and deals 0 to 99 random damage, since the integer Random.Range excludes
        /// its upper bound.
        /// </summary>
        public void InitializeAsAbandonVehicle()
        {
            if (string.IsNullOrEmpty(Id))
            {
                Id = _idProvider.GetNextId();
            }
            Fuel.DrawInitialQuantity();
            Health.SubtractHp(Random.Range(0, 100), SubtractionHpReason.Enemy);
        }

        /// <summary>
        /// Resets to the takeable state without raising OnHasDriverChange, unlike
        /// SetHasDriverStatus.
        /// </summary>
        public void MarkRecoverable()
        {
            SetState(VehicleStates.Recoverable);
            HasDriver = false;
            UpdatePointer();
        }

        /// <summary>
        /// Also clears ProgressOfTakingVehicle, so a later repair or takeover shows progress from
        /// zero.
        /// </summary>
        public void MarkBroken()
        {
            SetState(VehicleStates.BrokenDown);
            HasDriver = false;
            UpdatePointer();
            ProgressOfTakingVehicle = 0;
        }

        public void UpdatePointer()
        {
            _vehiclePointer.SetVehicleStatus(VehicleState);
        }

        public Vector3 GetPosition()
        {
            return transform.position;
        }

        /// <summary>
        /// Builds a new array of current world positions on each call, so callers get positions for
        /// wherever the vehicle now stands.
        /// </summary>
        public Vector3[] GetEntrances()
        {
            return _entrances.Select(t => t.position).ToArray();
        }

        public void SetVehiclesController(VehiclesController vehiclesController)
        {
            _vehiclesController = vehiclesController;
        }

        /// <summary>
        /// Works as a toggle: if this vehicle's abandoned or repair panel is already open it closes
        /// and unhighlights, otherwise it clears other selections and opens the panel that fits the
        /// state.
        /// </summary>
        public void ShowInfoPanel()
        {
            if (MonoBehaviourSingleton<InfoPanelController>.Instance.CurrentDisplayedPanel is AbandonedVehiclePanelInfo abandonedVehicleInfoPanel 
                && abandonedVehicleInfoPanel.GetCurrentVehicle() == this)
            {
                MonoBehaviourSingleton<InfoPanelController>.Instance.CloseCurrentPanel(abandonedVehicleInfoPanel);
                Unhighlight();
                return;
            }
            
            if (MonoBehaviourSingleton<InfoPanelController>.Instance.CurrentDisplayedPanel is VehicleInRepairPanel vehicleInRepairPanel 
                && vehicleInRepairPanel.GetCurrentVehicle() == this)
            {
                MonoBehaviourSingleton<InfoPanelController>.Instance.CloseCurrentPanel(vehicleInRepairPanel);
                Unhighlight();
                return;
            }
            
            _signalBus.Fire<ClearAllSelectedObjectsSignal>();
            if (VehicleState == VehicleStates.InRepair)
            {
                var vehicleRepairPanel = MonoBehaviourSingleton<InfoPanelController>.Instance.ShowInfoPanelType(InfoPanelType.vehicle_in_repair) as VehicleInRepairPanel;
                vehicleRepairPanel.PreparePanel(this);
            }
            else
            {
                // The abandoned-car panel is given the controller's vehicle list, so it can loop
                // through vehicles as well as show this one.
                var panel = MonoBehaviourSingleton<InfoPanelController>.Instance.ShowInfoPanelType(InfoPanelType.abandoned_car);
                panel.SetPanelLooping(_vehiclesController, this);

                var abandonedVehiclePanelInfo = panel as AbandonedVehiclePanelInfo;
                abandonedVehiclePanelInfo.SetIcon(Data.GroupIcons.iconSprite);
                abandonedVehiclePanelInfo.SetVehicleObject(this, _vehiclesController.GetVehiclesInfo());
            }

            Highlight();
        }

        /// <summary>
        /// Chooses the speed band from health percent against the two config thresholds, then caps
        /// it at the no-fuel speed when the tank is empty.
        /// </summary>
        private void UpdateMaxSpeed()
        {
            var healthAmount01 = Health.GetHealthAmount01();
            // For example, with thresholds 25 and 60, 20% health uses the critical multiplier
            // (further reduced on an expedition), 50% uses the damaged multiplier, and 80% drives
            // at full data speed.
            if (healthAmount01 * 100 <= VehiclesConfig.minimalHpPercentForDamagedState)
            {
                Movement.MaxSpeed = Data.MAXSpeed * VehiclesConfig.criticalStateMaxVelocityMultiplier;
                if (ExpeditionGrid.IsOnExpedition(Position))
                {
                    Movement.MaxSpeed *= VehiclesConfig.criticalStateOnExpeditionMaxVelocityMultiplier;
                }
            }
            else if (healthAmount01 * 100 <= VehiclesConfig.minimalHpPercentForNormalState)
            {
                Movement.MaxSpeed = Data.MAXSpeed * VehiclesConfig.damagedStateMaxVelocityMultiplier;
            }
            else
            {
                Movement.MaxSpeed = Data.MAXSpeed;
            }

            if (Fuel.IsEmpty && Movement.MaxSpeed > VehiclesConfig.NoFuelMaxVelocityInKmh)
            {
                Movement.MaxSpeed = VehiclesConfig.NoFuelMaxVelocityInKmh;
            }
        }

        /// <summary>
        /// Picks a random hue, a small brightness offset and a saturation, then applies them
        /// through a property block so that the shared material is not changed.
        /// </summary>
        public void ChangeColor()
        {
            _materialPropertyBlock = new MaterialPropertyBlock();
            ColorHue = Random.Range(0f, 360f);
            ColorBrightness = Random.Range(0f, 0.05f);
            ColorSaturation = Random.Range(0f, 0.5f);
            UpdateColor();
        }
        
        /// <summary>
        /// Pushes the current colour properties to the renderer; a caller that sets ColorHue,
        /// ColorBrightness or ColorSaturation must call this for the change to show.
        /// </summary>
        public virtual void UpdateColor()
        {
            _materialPropertyBlock.SetFloat(HueID, ColorHue);
            _materialPropertyBlock.SetFloat(ColorBrightnessID, ColorBrightness);
            _materialPropertyBlock.SetFloat(SaturationID, ColorSaturation);
            if(_renderer != null)
                _renderer.SetPropertyBlock(_materialPropertyBlock);
        }
        
        /// <summary>
        /// Replaces the property block with one holding only a random _Color, dropping any hue,
        /// brightness and saturation set before.
        /// </summary>
        protected virtual void ChangeColor2()
        {
            _materialPropertyBlock = new MaterialPropertyBlock();
            _materialPropertyBlock.SetColor(ColorID, Random.ColorHSV());
            if(_renderer != null)
                _renderer.SetPropertyBlock(_materialPropertyBlock);
        }

        public void TurnOnLights()
        {
            foreach (var l in _lights)
            {
                l.SetActive(true);
            }
        }

        public void TurnOffLights()
        {
            foreach (var l in _lights)
            {
                l.SetActive(false);
            }
        }

        /// <summary>
        /// Uses the material property, which in Unity makes a material instance for this renderer
        /// alone.
        /// </summary>
        public void SetHighlightCircleColor(Color color)
        {
            _highlightRenderer.material.color = color;
        }

        /// <summary>
        /// Lets the owner group recompute its resource totals whenever the trunk changes; abandoned
        /// vehicles skip this.
        /// </summary>
        private void OnResourcesInTrunkUpdated()
        {
            if (Owner)
            {
                Owner.UpdateResourcesInGroup();
            }
        }

        /// <summary>
        /// Turns the repair cost's resource ids into ResourceData keys, adding amounts together if
        /// two ids resolve to the same data.
        /// </summary>
        public Dictionary<ResourceData, float> GetRepairResources()
        {
            var resources = new Dictionary<ResourceData, float>();
            foreach (var resourceID in GetRepairCost())
            {
                resources.SafeAddOrIncrease(_resourcesDataContainer.GetResourceDataByType(resourceID.Key), resourceID.Value);
            }

            return resources;
        }

        /// <summary>
        /// Zenject factory taking Id, type, position and rotation; the Id is set after base.Create
        /// returns, so it is not yet set while Constructor runs.
        /// </summary>
        [UsedImplicitly]
        public class Factory : PlaceholderFactory<string, VehicleType, Vector3, Quaternion, Vehicle>
        {
            public override Vehicle Create(string param1, VehicleType param2, Vector3 param3, Quaternion param4)
            {
                var instance = base.Create(param1, param2, param3, param4);
                instance.Id = param1;
                return instance;
            }
        }

        /// <summary>
        /// Lifecycle of a vehicle: Recoverable can be taken, Recovered is in use or repaired,
        /// BrokenDown is below the damaged HP threshold, and InRepair has an active repair job.
        /// </summary>
        public enum VehicleStates
        {
            Recoverable,
            Recovered,
            BrokenDown,
            InRepair
        }
    }
}
