/*
 * Serves as the base for every placeable building: it holds health, resource containers and the
 * build, repair and deconstruct works, and it routes clicks, hovers and damage. Zenject injection
 * wires services, the state machine and event subscriptions; Initialize then applies a draft, and
 * subclasses or callers create works through the Initialize...Work methods. Each work's progress
 * and completion events flow back into the virtual Set...Progress and OnConstructionDone hooks,
 * which drive the state machine and the info panel. Resource updates on ResourcesContainer push
 * work refreshes and UI refreshes. OnDestroyExplicitly fires OnStructureDestroyed, deletes any
 * live works and detaches LOD, resource and icon hover handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Audio;
using Cameras;
using Controllers;
using Controllers.Dragging.Strategies;
using Controllers.Time;
using Core;
using Data.Resorces;
using Gameplay.Buildings;
using Gameplay.Core;
using Gameplay.Core.EnterableSystem;
using Gameplay.GameResources;
using Gameplay.LevelOfDetail;
using Gameplay.Notifications;
using Gameplay.Production;
using Gameplay.Rebuilding.StateMachine;
using Gameplay.Rebuilding.Towers;
using Gameplay.Research;
using Gameplay.Units;
using Gameplay.Units.Characters;
using Gameplay.Units.Cursors;
using Gameplay.Units.Enemy;
using Gameplay.Units.Interfaces;
using Gameplay.Units.Player;
using Gameplay.Units.Player.Workers.WorkSystem;
using Gameplay.Units.Virtual;
using Gameplay.Units.Workers;
using Gameplay.Units.Workers.WorkSystem;
using Gameplay.Units.Workers.WorkSystem.Works;
using Gameplay.Weather;
using GameInput;
using GameInput.Interfaces;
using JetBrains.Annotations;
using MapOperator.Runtime.Utils.Geometry;
using Pathfinding;
using UI.MapIcons;
using UnityEngine;
using UnityEngine.Events;
using Utilities;
using Zenject;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;
using DG.Tweening;
using UI.InfoPanels;
using EventsSystem.EventMethods;
using EventsSystem.EventMethods.Attributes;
using GameOpsReporter;
using Opencoding.Console;



namespace Gameplay.Rebuilding
{
    public abstract class Structure : ExtendedMonoBehavior, IInfoPanelClickable, ICameraCentralizable,
        IAttackable, IHealthUser, IPositionUser, IResourcesHolder, ITargetable, INotificationSource, ICenterSelectable
    {
        protected internal string StructureName;
        protected AdaptConfig _adaptConfig;
        protected TimeController _timeController;
        [SerializeField] protected StructureAppearance structureApperance;

        public StructureOutline Outline => structureApperance.Outline;
        public Vector3 Position => transform.position;
        public int ExperienceForKill => 0;

        [SerializeField] protected StructureIcon structureIcon;
        [SerializeField] protected Collider _collider;
        public StructureStateMachine StateMachine;

        protected InfoPanelController InfoPanelController;
        protected SignalBus SignalBus;
        private OnLodChangeSignal _onLodChangeSignal;
        protected EconomyConfig _economyConfig;

        public Collider Collider => _collider;

        /// <summary>
        /// Reused on every GetBuildCost call: the same dictionary is cleared and refilled, so a
        /// caller holding it sees it change on the next call.
        /// </summary>
        protected Dictionary<ResourceID, int> BuildCost =
            new Dictionary<ResourceID, int>();

        /// <summary>
        /// Reused the same way by GetRepairCost, so each call overwrites the last result.
        /// </summary>
        protected Dictionary<ResourceID, int> RepairCost =
            new Dictionary<ResourceID, int>();

        private string _address;

        protected AudioManager _audioManager;

        public ProductionWork ProductionWork;
        public ResearchWork ResearchWork;
        public ForecastWork ForecastWork;

        #region MyRegion

        public TreatmentSubWork TreatmentSubWork;
        public HealingSubWork HealingSubWork;

        #endregion


        public TargetableComponent OpponentsContainer { get; } = new TargetableComponent();
        public abstract TargetType TargetType { get; }

        public int OpponentNumber => OpponentsContainer.TargetedBy.Count;
        public bool IsGenerated { get; private set; }

        /// <summary>
        /// Container that holds the structure's own resources; ResourcesContainer falls back to it
        /// whenever the structure is not a finished stockroom.
        /// </summary>
        [Obsolete("Use ResourceContainer")]
        public ResourcesContainer StructureResourceContainer { get; } =
            new ResourcesContainer(capacity: 100_000_000);

        public StructureIcon StructureIcon => structureIcon;

        /// <summary>
        /// Switches to the stockrooms controller's container once IsStockroom holds, so handlers
        /// attached through this property bind to whichever container it returns at that moment.
        /// </summary>
        public ResourcesContainer ResourcesContainer =>
            IsStockroom() ? _stockroomsController.Container : StructureResourceContainer;

        /// <summary>
        /// Starts at zero until AddHealthToStructure sets the maximum from the draft.
        /// </summary>
        public Health Health { get; private set; } = new Health(0);
        public DestroyReason DestroyReason;
        public EnterableHandler EnterableHandler { get; private set; }
        public abstract IEnterable Enterable { get; }
        public ResourcesContainer DropResourcesContainer { get; private set; }
        public PlaceableObjectDraft Draft { get; internal set; }

        /// <summary>
        /// Computed once from the current position and cached; moving the structure later does not
        /// refresh it.
        /// </summary>
        public string Address => _address ??= GetAddress();
        protected ResourcesController ResourcesController;
        protected StructureInfoPanelSelector StructureInfoPanelSelector;
        private ResourcesDataContainer _resourcesDataContainer;

        public bool IsSelectingBlocked { get; private set; }

        public event Action<GameObject> refreshUI;
        public virtual int ClickPriority => 3;

        public event Action OnSelectStructure;
        public event Action OnUnselectStructure;
        public event Action<WorkBase> OnStructureWorkCanceled;

        internal MeshRenderer MeshRenderer;
        public virtual IReadOnlyList<Character> LivingCitizens { get; }

        public BuildStructureWork BuildStructureWork { get; private set; }
        public RepairStructureWork RepairWork { get; private set; }
        public DeconstructWork DeconstructWork { get; protected set; }
        protected MapEssentials.Map _map;
        private StockroomsController _stockroomsController;

        protected abstract void SetStartState();

        /// <summary>
        /// Null-safe: with no state machine yet, this and IsRepairing and IsExtraAdapting read as
        /// false.
        /// </summary>
        public bool IsDone => StateMachine?.IsCompleted == true;
        public bool IsRuined => this.StateMachine.IsRuined;
        public bool IsRepairing => StateMachine?.IsRepairing == true;
        public bool IsExtraAdapting => StateMachine?.IsExtraAdapting == true;
        public bool IsDeadapting => this.StateMachine.IsDeadapting;


        public event Action<Structure, DestroyReason> OnStructureDestroyed;

        public BuildStructureWork BuildWork => BuildStructureWork;

        public WorkBase CurrentWork { get; set; }

        /// <summary>
        /// Set in SetDraft from the structure height through the adapt config.
        /// </summary>
        public float InsideViewRadiusModifier => _insideViewRadiusModifier;
        protected float _insideViewRadiusModifier;

        public abstract void DropResources();
        public abstract void RestoreNavigation();

        protected virtual void Awake()
        {
            // Falls back to a component on the same object when the serialized reference is unset;
            // Inject and InitializeStateMachine both read it.
            if (!structureApperance)
            {
                structureApperance = GetComponent<StructureAppearance>();
            }

            // Created with a very large capacity, then immediately limited to 10000.
            DropResourcesContainer = new ResourcesContainer(capacity: 100_000_000);
            DropResourcesContainer.SetCapacity(10000);
            // Styles whichever container ResourcesContainer returns now, which is the structure's
            // own one unless IsStockroom already holds.
            ResourcesContainer.SetDragStyle(DragStyle.Placing);
            if (structureIcon != null)
            {
                structureIcon.SetActive(false);
            }
        }

        [Inject]
        public void Inject(SignalBus signalBus, SFXConfig sfxConfig, AdaptConfig adaptConfig,
            ResourcesController resourcesController, AudioManager audioManager,
            InfoPanelController infoPanelController, TimeController timeController,
            ResourcesDataContainer resourcesDataContainer, OnLodChangeSignal onLodChangeSignal,
            SoundEffectsHandler sfxHandler, EconomyConfig economyConfig, MapEssentials.Map map, StockroomsController stockroomsController)
        {
            SignalBus = signalBus;
            _onLodChangeSignal = onLodChangeSignal;
            // Paired with the unsubscription in OnDestroyExplicitly so the signal does not keep
            // calling a destroyed structure.
            _onLodChangeSignal.OnLodChange += OnLodChanged;
            _adaptConfig = adaptConfig;
            _timeController = timeController;
            _audioManager = audioManager;
            _economyConfig = economyConfig;
            // Needs structureApperance, which Awake fills from the object's components if it was
            // not serialized.
            MeshRenderer = structureApperance.MeshRenderer;
            InfoPanelController = infoPanelController;
            StructureInfoPanelSelector = new StructureInfoPanelSelector(this, InfoPanelController);
            ResourcesController = resourcesController;
            _resourcesDataContainer = resourcesDataContainer;

            // Adds an audio player component at injection time and hands it this structure.
            var statisOperational = gameObject.AddComponent<Audio.StaticAudioStructurePlayer>();
            statisOperational.SetStructure(this);

            EnterableHandler = new EnterableHandler(this);
            _map = map;
            _stockroomsController = stockroomsController;
            // Detached again in OnDestroyExplicitly; the base handler does nothing and subclasses
            // override it.
            StructureResourceContainer.OnResourcesUpdated += HandleStructureResourceUpdated;
        }
        /// <summary>
        /// A second injection method: the factory builds the state machine for this structure
        /// before the appearance is initialised with it.
        /// </summary>
        [Inject]
        protected virtual void InitializeStateMachine(StructureStateMachine.Factory factory)
        {
            StateMachine = factory.Create(this);
            structureApperance.Init(this);
        }


        public void MarkAsGenerated()
        {
            IsGenerated = true;
        }

        /// <summary>
        /// Applies a draft: name, build-resource refresh hook, default defence weapons, icon hover
        /// forwarding and an optional log line. Only structures implementing IDefensible get weapon
        /// setup, and only when the draft has a defence module.
        /// </summary>
        public virtual void Initialize(PlaceableObjectDraft placeableObjectDraft)
        {
            if (placeableObjectDraft == null)
            {
                // Only logs; execution continues into SetDraft with the null draft.
                Debug.LogError("Passing null PlaceableObjectDraft, to initialize method");
            }

            SetDraft(placeableObjectDraft);
            StructureName = Draft.GetNameBuilding();
            // Each resource change refreshes the UI and forces the build work to re-read
            // resources; DeleteBuildWork removes this handler.
            ResourcesContainer.OnResourcesUpdated += OnBuildResourcesUpdated;
            ResourcesContainer.MarkDraggedResourceAsExchanged();
            if (Draft.HasDefenceModule)
            {
                if (this is IDefensible defensible)
                {
                    var defenceData = Draft.DefenceData;
                    defensible.DefenceModule.SetDefaultWeapon(defenceData.DefaultWeapon);
                    defensible.DefenceModule.SetupWeapon(defenceData.StartSelectWeapon);
                }
            }

            if (StructureIcon != null)
            {
                // Hovering the map icon highlights the structure the same way hovering its
                // collider does; OnDestroyExplicitly removes these two handlers.
                this.StructureIcon.ClickableMonoBehaviour.MouseEnter += this.Outline.OnMouseHover;
                this.StructureIcon.ClickableMonoBehaviour.MouseExit += this.Outline.OnMouseUnhover;
                this.structureIcon.AssignStructure(this);
            }

            // Logs construction start only for PlaceableStructure subclasses and only when
            // CanPrintLog allows it.
            if (GetType().IsSubclassOf(typeof(PlaceableStructure)) && CanPrintLog)
                PrintLogWithStructureAction("Construction started");
        }

        /// <summary>
        /// True only once the map is generated, no save data is loading and the placement cursor
        /// allows logging, so generated or loaded structures do not log as player actions.
        /// </summary>
        private bool CanPrintLog =>
            _map.Generated && !SaveHandler.LoadingData && PlaceObjectsCursor.CanPrintLog;

        public void SetDraft(PlaceableObjectDraft placeableObjectDraft)
        {
            Draft = placeableObjectDraft;
            // GetHeight is virtual, so subclasses can change the height that feeds the view range
            // modifier.
            _insideViewRadiusModifier = _adaptConfig.GetViewRangeModifier(GetHeight());
        }

        public void BlockSelecting()
        {
            IsSelectingBlocked = true;
        }

        public void UnblockSelecting()
        {
            IsSelectingBlocked = false;
        }

        public void ShowNotification(NotificationType notificationType, ResourceID resourceID)
        {
            if (structureIcon != null)
            {
                structureIcon.ShowNotification(notificationType, resourceID);
            }
        }

        /// <summary>
        /// A structure counts as a stockroom only after completion and only if its draft has a
        /// storage module flagged as a stockroom.
        /// </summary>
        public virtual bool IsStockroom() => IsDone && Draft.HasStorageModule && Draft.IsStockroom;

        /// <summary>
        /// Sets max HP from the draft but current HP to zero, so construction must raise it through
        /// UpdateStructureHealthDuringBuilding; death then routes to DestroyStructure.
        /// </summary>
        public void AddHealthToStructure()
        {
            Health.SetMaxHp(Draft.Hp);
            Health.SetHp(0f);

            Health.OnDeath += DestroyStructure;
            Health.OnHealthUpdated += OnHealthUpdated;
        }

        /// <summary>
        /// Undoes AddHealthToStructure's subscriptions and zeroes HP; the maximum is left as it
        /// was.
        /// </summary>
        public void ClearHealth()
        {
            Health.OnDeath -= DestroyStructure;
            Health.OnHealthUpdated -= OnHealthUpdated;
            Health.SetHp(0f);
        }

        protected virtual void HandleStructureResourceUpdated()
        {
        }

        protected virtual void OnHealthUpdated()
        {
            InvokeRefreshUI();
        }

        protected virtual float GetHeight()
        {
            return Draft.Height;
        }

        /// <summary>
        /// Creates the build work from the current cost and time, hooks its progress, deletion and
        /// completion events, makes it CurrentWork and computes the vehicle parking point.
        /// </summary>
        public void InitializeBuildWork(StockroomsController stockroomsController)
        {
            BuildStructureWork = new BuildStructureWork(this, GetBuildCost(), GetTimeToBuild()
                , stockroomsController, SignalBus);
            BuildStructureWork.OnProgressUpdated += SetConstructionProgress;
            BuildStructureWork.OnDeleted += DeleteBuildWork;
            BuildStructureWork.OnDone += OnConstructionDone;
            CurrentWork = BuildStructureWork;

            // The nearest road node becomes the parking point; secondary clicks in squad mode send
            // selected squads there.
            _vehicleParkingPoint = PathfindingUtils.GetNearestRoadNodePosition(Position);

            // Example: with a max distance of 5 and the road node 20 units away, the point is
            // recomputed by AdjustParkingPoint.
            if (Vector3.Distance(Position, _vehicleParkingPoint) > _adaptConfig.ParkingPointMaxDistance)
            {
                _vehicleParkingPoint = AdjustParkingPoint(_vehicleParkingPoint, Position);
            }
        }
        /// <summary>
        /// Set by InitializeBuildWork; it stays at its default until a build work is initialized.
        /// </summary>
        protected Vector3 _vehicleParkingPoint;

        public virtual void InitializeDeconstructWork(DeconstructWork deconstructWork)
        {
            DeconstructWork = deconstructWork;
            DeconstructWork.OnProgressUpdated += SetDeconstructionProgress;
            CurrentWork = DeconstructWork;
        }

        /// <summary>
        /// Cost and time are based on missing health at this moment; resource updates push
        /// ForceResourcesUpdate to the repair work until DeleteRepairWork detaches the handler.
        /// </summary>
        public void InitializeRepairWork(StockroomsController stockroomsController, bool canCancel)
        {
            RepairWork = new RepairStructureWork(this, GetRepairCost(), GetTimeToRepair()
                , stockroomsController, SignalBus);
            RepairWork.SetCancelStatus(canCancel);

            RepairWork.OnProgressUpdated += SetRepairProgress;
            ResourcesContainer.OnResourcesUpdated += OnRepairResourcesUpdated;
            CurrentWork = RepairWork;
        }

        /// <summary>
        /// Builds a segment from the structure to the road node and takes the point at parameter
        /// max distance divided by length, e.g. 5 / 20 = 0.25, then clamps it to navigation.
        /// </summary>
        protected Vector3 AdjustParkingPoint(Vector3 oldPoint, Vector3 origin)
        {
            var tempSegment = new Segment3(origin, oldPoint);

            Vector3 result = tempSegment.GetPoint(_adaptConfig.ParkingPointMaxDistance / tempSegment.Length);
            return result.ClampToNavigation();
        }

        /// <summary>
        /// Mirrors InitializeBuildWork's subscriptions and the build-resource handler from
        /// Initialize, notifies OnStructureWorkCanceled listeners and clears CurrentWork.
        /// </summary>
        protected internal virtual void DeleteBuildWork(WorkBase workBase)
        {
            BuildStructureWork.OnProgressUpdated -= SetConstructionProgress;
            BuildStructureWork.OnDeleted -= DeleteBuildWork;
            BuildStructureWork.OnDone -= OnConstructionDone;
            ResourcesContainer.OnResourcesUpdated -= OnBuildResourcesUpdated;
            OnStructureWorkCanceled?.Invoke(workBase);

            CurrentWork = null;
        }

        /// <summary>
        /// Unhooks what InitializeRepairWork attached and drops the reference; unlike
        /// DeleteBuildWork it leaves CurrentWork as is.
        /// </summary>
        protected internal virtual void DeleteRepairWork(WorkBase workBase)
        {
            RepairWork.OnProgressUpdated -= SetRepairProgress;
            ResourcesContainer.OnResourcesUpdated -= OnRepairResourcesUpdated;
            OnStructureWorkCanceled?.Invoke(workBase);
            RepairWork = null;
        }

        /// <summary>
        /// Unhooks the progress handler from InitializeDeconstructWork and drops the reference;
        /// CurrentWork is also left as is here.
        /// </summary>
        protected internal virtual void DeleteDeconstructionWork(WorkBase workBase)
        {
            DeconstructWork.OnProgressUpdated -= SetDeconstructionProgress;
            OnStructureWorkCanceled?.Invoke(workBase);
            DeconstructWork = null;
        }

        protected void InvokeStructureWorkCanceled(WorkBase workBase)
        {
            OnStructureWorkCanceled?.Invoke(workBase);
        }

        /// <summary>
        /// Wired to the structure panel's deconstruct button in ShowProperInfoPanel.
        /// </summary>
        protected virtual void StartDeconstruction()
        {
            // The guard makes repeated calls, for example from a handler attached more than once,
            // do nothing after the first.
            if (StateMachine.IsDeconstructing)
                return;

            StateMachine.ChangeTo(StructureStateType.Deconstructing);
            // DeconstructWork must already be set by InitializeDeconstructWork before this runs.
            DeconstructWork.StartWork();
            ShowProperInfoPanel();
            PrintLogWithStructureAction("Deconstruction started");
        }

        /// <summary>
        /// Converts a progress step into HP: with Draft.Hp 200 and a step of 0.1, 20 HP is added,
        /// so steps summing to 1 take HP from 0 to full. Zero or negative steps are ignored.
        /// </summary>
        public void UpdateStructureHealthDuringBuilding(float progressDiff)
        {
            if (progressDiff > 0f)
            {
                Health.AddHp(Draft.Hp * progressDiff);
                Health.CheckIfNearMax();
            }
        }

        internal void SetName(string arg0)
        {
            StructureName = arg0;
        }

        internal string GetName()
        {
            return StructureName;
        }

        /// <summary>
        /// Turns the draft's construction costs into whole item counts, rounding each value, e.g.
        /// 12.6 becomes 13.
        /// </summary>
        protected virtual Dictionary<ResourceID, int> GetBuildCost()
        {
            BuildCost.Clear();

            // Without a draft, a fixed cost of 30 wood is used.
            if (Draft == null)
            {
                BuildCost.Add(ResourceID.res_wood, 30);
                return BuildCost;
            }

            foreach (var consResInfo in Draft.ConstructionCosts)
            {
                // The negated comparison skips zero, negative and NaN values alike.
                if (!(consResInfo.Value > 0f))
                {
                    continue;
                }

                int itemCount = Mathf.RoundToInt(consResInfo.Value);
                BuildCost.Add(consResInfo.Key.ResourceType, itemCount);
            }

            return BuildCost;
        }

        /// <summary>
        /// Scales each repair cost by the missing health fraction and rounds up: cost 10 at 75%
        /// health gives 10 × 0.25 = 2.5, then 3.
        /// </summary>
        protected virtual Dictionary<ResourceID, int> GetRepairCost()
        {
            RepairCost.Clear();

            if (Draft == null)
            {
                // Without a draft, 30 wood is scaled by missing health and rounded to nearest.
                RepairCost.Add(ResourceID.res_wood, Mathf.RoundToInt(30 * (1f - Health.GetHealthAmount01())));
                return RepairCost;
            }

            foreach (var cons in Draft.RepairCosts)
            {
                if (cons.Value <= 0f)
                {
                    continue;
                }

                var value = Mathf.CeilToInt(cons.Value * (1f - Health.GetHealthAmount01()));
                // Forces at least one unit per positive cost entry, so even a structure at full
                // health costs 1 of each.
                value = Mathf.Max(1, value);

                if (value > 0)
                {
                    RepairCost.Add(cons.Key.ResourceType, value);
                }
            }

            return RepairCost;
        }

        /// <summary>
        /// Converts the repair cost into a fresh dictionary keyed by resource data, adding amounts
        /// together if two IDs map to the same data.
        /// </summary>
        public Dictionary<ResourceData, float> GetRepairResources()
        {
            Dictionary<ResourceData, float> resourceCost = new Dictionary<ResourceData, float>();

            foreach (var cost in GetRepairCost())
            {
                resourceCost.SafeAddOrIncrease(_resourcesDataContainer.GetResourceDataByType(cost.Key),
                    cost.Value);
            }

            return resourceCost;
        }

        /// <summary>
        /// Runs cleanup on destruction: sets the reason, notifies listeners, deletes every live
        /// work and detaches the handlers added in Inject and Initialize.
        /// </summary>
        protected override void OnDestroyExplicitly()
        {
            // Set before the event fires so OnStructureDestroyed listeners see the horde reason
            // for an enemy kill.
            if (Health.IsDead() && Health.KilledByEnemy)
                DestroyReason = DestroyReason.DestroyByHordes;
            
            _onLodChangeSignal.OnLodChange -= OnLodChanged;
            OnStructureDestroyed?.Invoke(this, DestroyReason);


            // Each work is null-checked, so structures that never created a given work skip it.
            BuildWork?.DeleteWork();
            ProductionWork?.DeleteWork();
            ResearchWork?.DeleteWork();
            DeconstructWork?.DeleteWork();
            RepairWork?.DeleteWork();

            StructureResourceContainer.OnResourcesUpdated -= HandleStructureResourceUpdated;

            if (StructureIcon != null)
            {
                this.StructureIcon.ClickableMonoBehaviour.MouseEnter -= this.Outline.OnMouseHover;
                this.StructureIcon.ClickableMonoBehaviour.MouseExit -= this.Outline.OnMouseUnhover;
            }
        }

        /// <summary>
        /// Worker count times draft build time, e.g. 4 workers × 30 = 120.
        /// </summary>
        protected virtual float GetTimeToBuild()
        {
            return this.CountMaxWorkersFromDraft() * Draft.BuildingTimeGts;
        }

        protected virtual float GetTimeToRepair()
        {
            // Scaled by missing health: 2 workers × 60 × (1 − 0.5) = 60, and a structure at full
            // health gets zero.
            return this.CountMaxRepairWorkersFromDraft() * Draft.RepairTimeGTS * (1f - Health.GetHealthAmount01());
        }

        protected internal virtual void SetConstructionProgress(float progress)
        {
        }

        protected internal virtual void SetRepairProgress(float progress)
        {
        }

        /// <summary>
        /// Completion handler for the build work: switches the state machine to Completed and
        /// refreshes the name from the draft.
        /// </summary>
        protected internal virtual void OnConstructionDone(WorkBase workBase)
        {
            this.StateMachine.ChangeTo(StructureStateType.Completed);

            StructureName = Draft.GetNameBuilding();
            
            StructureInProgressPanelInfo inProgResInfo =
                InfoPanelController.CurrentDisplayedPanel as StructureInProgressPanelInfo;
            
            // Swaps the panel only when the open in-progress panel is showing this structure's
            // build work, leaving other panels alone.
            if (inProgResInfo != null && inProgResInfo.GetCurrentDisplayedWork() == BuildWork)
            {
                this.ShowProperInfoPanel();
            }  
            
            if (CanPrintLog)
                PrintLogWithStructureAction("Construction completed");
        }

        /// <summary>
        /// Deconstruction runs construction progress backwards: 0.25 deconstructed shows as 0.75
        /// constructed, and the icon bar shows the raw progress.
        /// </summary>
        protected internal virtual void SetDeconstructionProgress(float progress)
        {
            SetConstructionProgress(1f - progress);

            if (structureIcon != null)
            {
                structureIcon.SetHpBarFillAmount(progress, false);
            }
        }


        protected virtual void InvokeRefreshUI()
        {
            refreshUI?.Invoke(gameObject);
        }

        protected virtual string GetAddress()
        {
            return _map.GetAddress(transform.position);
        }

        /// <summary>
        /// Needs BuildWork to be set; Initialize subscribes this before InitializeBuildWork is
        /// called and DeleteBuildWork detaches it.
        /// </summary>
        protected void OnBuildResourcesUpdated()
        {
            refreshUI?.Invoke(gameObject);
            BuildWork.ForceResourcesUpdate();
        }

        /// <summary>
        /// Unlike the build handler, this one tolerates a missing work, because DeleteRepairWork
        /// nulls RepairWork.
        /// </summary>
        protected void OnRepairResourcesUpdated()
        {
            refreshUI?.Invoke(gameObject);
            if (RepairWork != null)
                RepairWork.ForceResourcesUpdate();
        }

        /// <summary>
        /// Default work spot is the structure's own position; subclasses can yield several.
        /// </summary>
        public virtual IEnumerable<Vector3> GetWorkPositions(Character worker)
        {
            yield return transform.position;
        }

        /// <summary>
        /// Lazy: evaluated when enumerated, giving each construction cost scaled by current health
        /// and floored, e.g. 25 at 50% health yields 12.
        /// </summary>
        public virtual IEnumerable<KeyValuePair<ResourceID, float>> GetPossibleDeconstructionProfit()
        {
            foreach (var c in Draft.ConstructionCosts)
            {
                yield return new KeyValuePair<ResourceID, float>(c.Key.ResourceType,
                    Mathf.Floor(c.Value * Health.GetHealthAmount01()));
            }
        }

        public virtual void DestroyStructure()
        {
        }

        public void StartRepairing()
        {
            // Only changes state and logs; the repair work itself is set up through
            // InitializeRepairWork.
            this.StateMachine.ChangeTo(StructureStateType.Repairing);
            PrintLogWithStructureAction("Repair started");
        }

        public virtual int CountMaxWorkersFromDraft()
        {
            return (int)Draft.MaxBuildingWorkers;
        }

        public virtual int CountMaxRepairWorkersFromDraft()
        {
            return (int)Draft.MaxRepairWorkers;
        }

        /// <summary>
        /// Unlike the build and repair counts, which cast, this floors the draft value.
        /// </summary>
        public virtual int CountMaxDefenceWorkersFromDraft()
        {
            return Mathf.FloorToInt(Draft.MaxWorkers);
        }

        public virtual Vector3 GetAttackPoint(Vector3 from, Vector3 attackPoint)
        {
            return attackPoint;
        }

        public Vector3 GetPosition()
        {
            return transform.position;
        }

        /// <summary>
        /// Re-selects the proper panel only when the controller reports this structure is
        /// displayed.
        /// </summary>
        public void RefreshInfoPanelIfShowing()
        {
            if (InfoPanelController.DisplayStructure(this))
            {
                this.ShowProperInfoPanel();
            }
        }

        public abstract void GetAttackPoints(ref Unity.Mathematics.Random random, int count, List<Vector3> result);

        /// <summary>
        /// After the selector opens a panel, attaches close handling and, for the structure panel,
        /// the deconstruct button; each call attaches these again to the current panel.
        /// </summary>
        public virtual void ShowProperInfoPanel()
        {
            StructureInfoPanelSelector.ShowProperInfoPanel();

            if (InfoPanelController.CurrentDisplayedPanel != null)
            {
                InfoPanelController.CurrentDisplayedPanel.OnClosePanelAction += OnClosePanelActionHandler;
                var struc = InfoPanelController.CurrentDisplayedPanel as NewStructurePanelInfo;
                if (struc != null)
                {
                    struc.OnDeconstructClicked += StartDeconstruction;
                }
                InfoPanelController.HandleBuildingOutline(this);
            }
        }

        /// <summary>
        /// On close, re-evaluates the building outline and hides the icon's selection ring.
        /// </summary>
        protected void OnClosePanelActionHandler(SpecificPanelInfo infoPanel)
        {
            MonoBehaviourSingleton<InfoPanelController>.Instance.HandleBuildingOutline(this);
            if (StructureIcon != null)
            {
                StructureIcon.ChangeSelectionRingVisibility(false);
            }
        }

        public virtual void OnLodChanged(int level)
        {
        }

        /// <summary>
        /// A double click is consumed here and turns into camera follow instead of a normal primary
        /// click.
        /// </summary>
        public void OnReleasedPrimary<T>(T cursor) where T : ICursor
        {
            if (IsSelectingBlocked)
                return;

            if (CursorsManager.DoubleClickedPrimary)
            {
                CursorsManager.ConsumeDoubleClick();
                OnDoubleReleasePrimary();
                return;
            }

            OnReleasedPrimaryICursor(cursor);
        }

        private void OnDoubleReleasePrimary()
        {
            if (IsSelectingBlocked)
                return;
            GameCamera.Active.FollowObject(transform);
        }

        /// <summary>
        /// Primary release selects only in move-by-right-button mode; otherwise the secondary
        /// button does the selecting.
        /// </summary>
        public virtual void OnReleasedPrimaryICursor(ICursor cursor)
        {
            if (IsSelectingBlocked)
                return;

            if (SquadMoverInput.IsMoveSquadByRMB)
                OnClicked(cursor);
        }

        public void OnReleasedSecondary<T>(T cursor) where T : ICursor
        {
            if (IsSelectingBlocked)
                return;

            OnReleasedSecondaryICursor(cursor);
        }

        /// <summary>
        /// Without move-by-right-button mode, right release selects; with it, a squad cursor sends
        /// selected squads to the parking point instead.
        /// </summary>
        public virtual void OnReleasedSecondaryICursor(ICursor cursor)
        {
            if (IsSelectingBlocked)
                return;

            if (!SquadMoverInput.IsMoveSquadByRMB)
            {
                OnClicked(cursor);
            }
            else
            {
                if (cursor is SquadCursor squadCursor)
                {
                    squadCursor.SquadsController.MoveSelectedTo(_vehicleParkingPoint);
                }
            }
        }

        /// <summary>
        /// Callers in this class pass no flag, so they take the negative path, which selects and
        /// opens the info panel; subclasses can pass true to reach HandlePositiveClickResult.
        /// </summary>
        protected virtual void OnClicked<T>(T cursor, bool clickCondition = false) where T : ICursor
        {
            if (!clickCondition)
            {
                HandleNegativeClickResult(cursor);
                return;
            }

            HandlePositiveClickResult(cursor);
        }

        /// <summary>
        /// Clears every current selection before opening this structure's panel.
        /// </summary>
        protected virtual void HandleNegativeClickResult<T>(T cursor)
        {
            SignalBus.Fire<ClearAllSelectedObjectsSignal>();
            ShowInfoPanel();
            Debug.Log($"Player Action - Select Structure: {GetType()}");
        }

        protected virtual void HandlePositiveClickResult<T>(T cursor)
        {
        }

        public void ShowInfoPanel()
        {
            ShowProperInfoPanel();
        }

        public void CentralizeCameraOnSelf()
        {
            if (GameCamera.Active != null)  
                GameCamera.Active.CenterOnObjectWithCamZoom(transform);
        }

        public bool IsDead()
        {
            return Health.IsDead();
        }

        /// <summary>
        /// Routes damage in priority order: into production progress when the draft redirects enemy
        /// damage, then possibly onto a ranged occupant, and otherwise onto the structure's own
        /// health.
        /// </summary>
        public virtual void SubtractHp(float amount, SubtractionHpReason deathReason, bool possibleSoldierTarget = false)
        {
            if (Draft.HasProductionModule && Draft.ProductionsData.damageRedirectedToProductionProgress &&
                deathReason == SubtractionHpReason.Enemy && IsDone && ProductionWork != null)
            {
                // Damage reduces current production time, clamped at zero, instead of HP; e.g. 5
                // damage against 3 seconds of progress leaves 0.
                ProductionWork.SetCurrentProductionTime(
                    Mathf.Clamp(ProductionWork.CurrentProductionTime - amount, 0, float.MaxValue));
                ProductionWork.UpdateProgress();
                return;
            }

            if (Enterable != null)
            {
                var enterableChareactars = new List<ICharacter>();

                // Only occupants without a melee weapon can absorb hits.
                for (int i = 0; i < Enterable.CharactersInside.Count; i++)
                {
                    if (!Enterable.CharactersInside[i].Weapon.IsMeleeWeapon())
                    {
                        enterableChareactars.Add(Enterable.CharactersInside[i]);
                    }
                }
                // With SoldierHitProbability 0.3, a random value below 0.3 redirects the whole hit
                // to one random ranged occupant, about 30% of hits.
                if (possibleSoldierTarget && Draft.SoldierHitProbability > 0 && enterableChareactars.Count > 0 && Draft.SoldierHitProbability > UnityEngine.Random.value)
                {
                    var index = UnityEngine.Random.Range(0, enterableChareactars.Count);
                    enterableChareactars[index].SubtractHp(amount, deathReason);
                    return;
                }
            }

            Health.SubtractHp(amount, deathReason, true);
        }

        public void BuildImmediately()
        {
            BuildStructureWork.BuildImmediately();
        }

        /// <summary>
        /// Rejects empty groups, groups not hostile to the player, dead structures, untargetable
        /// drafts and redirected-production structures with almost no progress or not yet
        /// completed.
        /// </summary>
        public virtual bool CanBeTargeted(IGroup group)
        {
            if (group.IsEmpty())
                return false;

            if (group.AffiliationProvider.Get(Fraction.Player) != Affiliation.Hostile)
            {
                return false;
            }

            if (Health.IsDead())
            {
                return false;
            }
            if (!Draft.IsTargetable)
            {
                return false;
            }
            if (Draft.HasProductionModule && Draft.ProductionsData.damageRedirectedToProductionProgress && 
                ProductionWork != null && ProductionWork.Progress < 0.001f)
            {
                return false;
            }
            if (Draft.HasProductionModule && Draft.ProductionsData.damageRedirectedToProductionProgress && !IsDone)
            {
                return false;
            }
            // Finally allows only completed, repairing, constructing or deconstructing states.
            return IsDone || IsRepairing || StateMachine.CurrentState.StateType == StructureStateType.Constructing ||
                   StateMachine.CurrentState.StateType == StructureStateType.Deconstructing;
        }


        protected void OnMouseEnter()
        {
            // Hover highlight is skipped when the current cursor reports it stops updating over
            // UI.
            if (CursorsManager.CurrentCursor.StopUpdateOverUI())
                return;

            Outline.OnMouseHover();
        }

        protected void OnMouseExit()
        {
            Outline.OnMouseUnhover();
        }

        /// <summary>
        /// Prefers the building or placeable structure Id; a null or empty Id falls back to the
        /// Unity instance ID as text.
        /// </summary>
        public string GetId()
        {
            var id = this switch
            {
                Buildings.Building building => building.Id,
                PlaceableStructure placeableStructure => placeableStructure.Id,
                _ => null
            };

            return string.IsNullOrEmpty(id) ? GetInstanceID().ToString() : id;
        }


        public void Select()
        {
            Outline.OnSelect();
            OnSelectStructure?.Invoke();
        }

        public void Unselect()
        {
            Outline.OnUnselect();
            OnUnselectStructure?.Invoke();
        }

        /// <summary>
        /// Exposed to the event system by name; false when no draft is set, otherwise an exact
        /// match against the draft Id.
        /// </summary>
        [EventMethod("IsStructureTypeOf"), UsedImplicitly]
        public bool IsStructureTypeOf(string type)
        {
            if (Draft == null)
                return false;

            return Draft.Id == type;
        }

        public void PrintLogWithStructureAction(string actionName)
        {
            // Logs an empty building id when there is no draft.
            string buildingId = Draft ? Draft.Id : string.Empty;
            LogPrinter.PrintLog($"{actionName}: {buildingId} with id: {GetId()}", "Player Action - ");
        }

        /// <summary>
        /// Same selection path as a plain click, plus the outline select and OnSelectStructure
        /// notification.
        /// </summary>
        public void SelectAfterCentering()
        {
            SignalBus.Fire<ClearAllSelectedObjectsSignal>();
            ShowInfoPanel();
            Select();
        }
    }
}
