/*
 * Defines a designer-made ScriptableObject goal that is saved as JSON and, once Run is given the
 * controllers, listens to the game events that match its ObjectiveType. Each handler filters
 * incoming events by ids, thresholds or counts, detaches itself when satisfied and calls Complete.
 * Complete drops the living-space signal subscriptions, sets Completed and raises OnComplete. Some
 * types are already satisfied when Run is called, and for those Run sets CompleteAtStart instead
 * of subscribing. Run must come before any handler fires, because the handlers use the signal bus
 * and controllers that Run stores. OnSave clears the data unrelated to the type before writing
 * JSON.
 */
using System;
using System.Collections.Generic;
using EventsSystem.Objectives.ObjectiveTypesData;
using Expedition;
using Gameplay.GameResources;
using Gameplay.InGameResources;
using Gameplay.MapLayers;
using Gameplay.Production;
using Gameplay.Research;
using Gameplay.Rebuilding.StateMachine.Signals;
using Gameplay.Units;
using Gameplay.Signals;
using Gameplay.Units.Characters;
using Newtonsoft.Json;
using ScriptableObjectScripts;
using SpawnSystem;
using Controllers;
using Controllers.Time;
using Gameplay.Buildings;
using Gameplay.Units.Player.Workers;
using Gameplay.Vehicles;
using ScriptableObjectScripts.UI;
using TransmissionSystem;
using UI;
using UnityEngine;
using Zenject;
using PlaceTypeToSpawn = SpawnSystem.SpawnSettings.PlaceTypeToSpawn;

namespace EventsSystem.Objectives
{
    /// <summary>
    /// Newtonsoft skips null items inside serialized collections, and CreateAssetMenu lets
    /// designers create this asset from the Unity editor menu.
    /// </summary>
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    [CreateAssetMenu(fileName = "Objective", menuName = "EventsSystem/Objective")]
    public class Objective : ObjectiveTemplate
    {
        public bool Optional;
        /// <summary>
        /// Resource progress data; unlike the building and horde data, Awake does not create it,
        /// and OnSave nulls it when the type is not resource-related.
        /// </summary>
        public ResourceObjectiveData resourceObjectiveData;
        public HordeObjectiveData hordeObjectiveData;
        public BuildingObjectiveData buildingObjectiveData;

        #region buildings
        /// <summary>
        /// The target number of buildings for SendSquadToScavengeBuilding; because of
        /// DefaultValueHandling.Ignore, a value of 0 is left out of the JSON.
        /// </summary>
        [SerializeField, JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        private int buildingCountToVisit;

        /// <summary>
        /// Counts the buildings already handled by OnSquadArrivedToScavengeBuilding; once it
        /// reaches buildingCountToVisit, later arrivals are ignored.
        /// </summary>
        [HideInInspector] public int buildingCountToVisitState;
        #endregion

        /// <summary>
        /// The id that HandleSendToMarker and OnEnterExpeditionTile use to look up the EventMarker
        /// in MarkersController.
        /// </summary>
        [SerializeField, JsonProperty] private string markerId;
        /// <summary>
        /// When false, OnCompleteWithMarker hides the marker as the objective completes.
        /// </summary>
        [SerializeField, JsonProperty] private bool doNotDestroyMarkerOnComplete;
        /// <summary>
        /// Set only for AbandonedVehicle markers, then compared by reference with each vehicle
        /// reported as taken.
        /// </summary>
        private Vehicle _vehicleToTake;

        public ResearchID researchIdToComplete;
        public string contentId;
        /// <summary>
        /// The objective completes when gathered materials are greater than or equal to this value,
        /// both at Run and on each update.
        /// </summary>
        public float scientificMaterialsToCollect;
        /// <summary>
        /// Together with adaptationType and couldBePartiallyAdapted, this filters which cancel
        /// signals complete a CancelAdaptation objective.
        /// </summary>
        public bool biggestBuildingInAdaptation;
        public AdaptationType adaptationType;
        public bool couldBePartiallyAdapted;
        /// <summary>
        /// The group matched by the HealGroup and KillGroup handlers; OnSave sets it to an empty
        /// string for other types.
        /// </summary>
        public string groupId;
        /// <summary>
        /// The serialized id from which SuccessCondition is loaded through EventsSystemSerializer.
        /// </summary>
        [HideInInspector] public string successConditionId;
        /// <summary>
        /// Raised at the end of Complete; Run and HandleSendToMarker also add internal cleanup to
        /// it.
        /// </summary>
        [JsonIgnore] public Action OnComplete;
        /// <summary>
        /// Raised by UpdateDescription whenever progress changes, so that listeners can redraw the
        /// objective text.
        /// </summary>
        [JsonIgnore] public Action OnUpdateDescription;

        [JsonIgnore]
        public Conditions.Condition SuccessCondition { get; private set; }

        /// <summary>
        /// If a condition is already loaded, only the id is resynchronized; otherwise it loads from
        /// successConditionId when that id is non-empty. In both paths the id then matches the
        /// loaded object.
        /// </summary>
        private void LoadSuccessCondition()
        {
            if (SuccessCondition != null)
            {
                ReassignSuccessConditionId();
                return;
            }

            if (string.IsNullOrEmpty(successConditionId))
                return;

            SuccessCondition = EventsSystemSerializer.LoadCondition(successConditionId);

            ReassignSuccessConditionId();
        }

        /// <summary>
        /// Keeps successConditionId in step with SuccessCondition: a null condition clears the id,
        /// otherwise the id is copied from the condition.
        /// </summary>
        private void ReassignSuccessConditionId()
        {
            if (SuccessCondition == null)
            {
                successConditionId = null;
                return;
            }

            successConditionId = SuccessCondition.Id;
        }

        private SignalBus _signalBus;
        private ViewLayersController _viewLayersController;
        private MarkersController _markersController;
        /// <summary>
        /// The same id is used to spawn the dropped-material marker and later to find it again for
        /// hiding, so both uses must match.
        /// </summary>
        private const string DroppedSciMatMarkerId = "Dropped_ScientificMaterial";
        private bool RelatedToVisitBuildings => ObjectiveType == ObjectiveType.SendSquadToScavengeBuilding;

        /// <summary>
        /// Becomes true only through MarkAsCompleted, which Complete calls.
        /// </summary>
        [JsonIgnore]
        public bool Completed
        {
            get;
            private set;
        }

        /// <summary>
        /// Set by Run for SelectSquad, EnableScavengeView and CollectScientificMaterials when their
        /// goal already holds; Run then makes no completing subscription and does not call
        /// Complete.
        /// </summary>
        [JsonIgnore]
        public bool CompleteAtStart
        {
            get;
            private set;
        }

        /// <summary>
        /// Checks the type against ObjectiveTypesContainer's building set; OnSave drops
        /// buildingObjectiveData when this is false.
        /// </summary>
        public bool IsRelatedToBuilding => IsBelongToFollowingTypes(ObjectiveTypesContainer.BuildingObjectiveTypes);

        public bool IsRelatedToResource =>
            IsBelongToFollowingTypes(ObjectiveTypesContainer.ResourceObjectiveTypes);
        private bool IsRelatedToMarker => IsBelongToFollowingTypes(new[] { ObjectiveType.SendToMarker }, nameof(markerId));

        public bool IsRelatedToHorde => IsBelongToFollowingTypes(new[] { ObjectiveType.DefeatInfected }, nameof(hordeObjectiveData));

        public bool IsRelatedToGroup => IsBelongToFollowingTypes(new[] { ObjectiveType.HealGroup, ObjectiveType.KillGroup }, nameof(groupId));

        #region BaseMethods
        /// <summary>
        /// After the base setup, sets the save directory and makes sure the building and horde data
        /// exist, passing this objective as their owner.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            directoryToSaveScriptableObj = EventsSystemSerializer.ObjectivePathScriptableObjects;

            if (buildingObjectiveData == null)
                buildingObjectiveData = new BuildingObjectiveData(this);

            if (hordeObjectiveData == null)
                hordeObjectiveData = new HordeObjectiveData(this);
        }

        /// <summary>
        /// Unrelated data is cleared before SaveObjectiveToJson so that the JSON holds only the
        /// fields this type uses; null objects are then ignored on serialization.
        /// </summary>
        public override void OnSave()
        {
            if (!IsRelatedToBuilding)
                buildingObjectiveData = null;

            if (!IsRelatedToResource)
                resourceObjectiveData = null;

            if (!IsRelatedToGroup)
                groupId = string.Empty;

            EventsSystemSerializer.SaveObjectiveToJson(this);
        }
        #endregion

        /// <summary>
        /// Stores the controllers that later handlers need, then wires up only the listeners for
        /// this objective's type. An unknown type throws ArgumentOutOfRangeException.
        /// </summary>
        public void Run(MarkersController markersController, SignalBus signalBus,
            ViewLayersController viewLayersController, ResearchController researchController)
        {
            _signalBus = signalBus;
            _viewLayersController = viewLayersController;
            _markersController = markersController;

            switch (objectiveType)
            {
                case ObjectiveType.AdaptBuilding:
                    BuildingsController.OnBuildingAdapted += buildingObjectiveData.HandleAdaptionObjective;
                    break;

                case ObjectiveType.ConstructBuilding:
                    _signalBus.Subscribe<StructureStateChangedSignal>(StructureStateChanged);
                    break;

                case ObjectiveType.CreateSquad:
                    _signalBus.Subscribe<GroupCreateSignal>(HandleCreateSquad);
                    break;

                case ObjectiveType.SendToMarker:
                    HandleSendToMarker(markersController);
                    break;

                case ObjectiveType.DefeatInfected:
                    hordeObjectiveData.HandleDefeatInfected(_signalBus);
                    break;

                case ObjectiveType.CollectResource:
                    _signalBus.Subscribe<ResourceAddedToStockroomSignal>(OnResourcesCrateCollected);
                    break;

                case ObjectiveType.ProduceResource:
                    _signalBus.Subscribe<ProduceResourcesSignal>(OnProduceResources);
                    break;

                // If a squad is already selected, the objective is flagged as done at start and
                // nothing is subscribed.
                case ObjectiveType.SelectSquad:
                    if (SquadsController.SelectedSquadsCount > 0)
                        CompleteAtStart = true;
                    else
                    {
                        SquadsController.OnSquadSelected += OnSquadSelected;
                    }

                    break;

                // Arrivals add crates to buildings, found resources advance progress, and the
                // OnComplete hook detaches the arrival handler when the objective finishes.
                case ObjectiveType.SendSquadToScavengeBuilding:
                    Building.OnSquadEnterAbandonedBuilding += OnSquadArrivedToScavengeBuilding;
                    OnComplete += CompleteOnSquadEnterAbandoned;
                    AssignOnResourceFoundInBuilding();
                    break;

                case ObjectiveType.SurviveNight:
                    TimeController.OnTimeOfDayChanged += IsSurvivedNight;
                    break;

                // The people to accommodate are workers plus soldiers; for example, 5 workers and
                // 3 soldiers pass 8. The guaranteed living places are then added as already
                // accommodated.
                case ObjectiveType.AdaptLivingSpaceForCivilians:
                    buildingObjectiveData.SetPeopleToAccommodate
                        (WorkersController.WorkersCount + SquadsController.SoldiersCount);
                    buildingObjectiveData.AddAccommodatedPeopleCount
                        (BuildingsController.GuaranteedLivingPlacesForCitizens);
                    BuildingsController.OnBuildingAdapted += buildingObjectiveData.HandleAdaptionObjective;
                    _signalBus.Subscribe<WorkersAmountChangedSignal>(buildingObjectiveData
                        .UpdateCitizensToAccommodate);
                    _signalBus.Subscribe<SoldiersAmountChangedSignal>(buildingObjectiveData
                        .UpdateCitizensToAccommodate);
                    // Refreshes the description at once, so the initial counts are shown before
                    // any adaptation happens.
                    UpdateDescription();
                    break;

                case ObjectiveType.MakeBroadcast:
                    TransmissionManager.OnMakeBroadcast += OnBroadcastMade;
                    break;

                case ObjectiveType.EnableScavengeView:
                    // IsScavengeViewEnabled subscribes to layer updates by itself when the view is
                    // not yet active.
                    if (IsScavengeViewEnabled())
                        CompleteAtStart = true;
                    break;

                case ObjectiveType.CompleteResearch:
                    ResearchController.OnResearchCompletedId += OnResearchCompletedId;
                    break;

                case ObjectiveType.UnlockContent:
                    SaveHandler.SaveData.ContentStateController.OnContentStateChanged += CheckIsContentUnlocked;
                    break;

                case ObjectiveType.ScavengeResource:
                    AssignOnResourceFoundInBuilding();
                    break;

                // With 4 materials gathered and 5 required, this listens both for later updates
                // and for dropped materials that need a marker.
                case ObjectiveType.CollectScientificMaterials:
                    if (researchController.GatheredScientificMaterials >= scientificMaterialsToCollect)
                        CompleteAtStart = true;
                    else
                    {
                        ResearchController.OnSciMaterialsUpdated += CheckCollectedScientificMaterials;
                        _signalBus.Subscribe<ResourceDroppedSignal>(CheckIfSciMaterialDropped);
                    }
                    break;

                // Only loads SuccessCondition from successConditionId; no event is subscribed
                // here.
                case ObjectiveType.Condition:
                    SuccessCondition = EventsSystemSerializer.LoadCondition(successConditionId);
                    break;

                case ObjectiveType.CancelAdaptation:
                    _signalBus.Subscribe<CancelAdaptationSignal>(HandleCancelAdaptation);
                    break;

                case ObjectiveType.StartPartialAdaptation:
                    PartialAdaptCursor.OnStartPartialAdaptation += HandleStartPartialAdaptation;
                    break;

                case ObjectiveType.HealGroup:
                    Group.OnGroupHpChanged += HandleGroupHpChanged;
                    break;

                // Either a real or a virtual group death can finish this objective, so both
                // signals are watched.
                case ObjectiveType.KillGroup:
                    _signalBus.Subscribe<EventsSystem.Triggers.GroupDiedSignal>(OnGroupDiedSignal);
                    _signalBus.Subscribe<EventsSystem.Triggers.VirtualGroupDiedSignal>(OnVirtualGroupDiedSignal);
                    break;

                // These types subscribe to nothing in Run.
                case ObjectiveType.DeconstructBuilding:
                case ObjectiveType.TakeOverVehicle:
                case ObjectiveType.AssignWorkers:
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Removes both death subscriptions before completing, so the other signal cannot complete
        /// the objective a second time.
        /// </summary>
        private void OnVirtualGroupDiedSignal(EventsSystem.Triggers.VirtualGroupDiedSignal virtualGroupDiedSignal)
        {
            if (!virtualGroupDiedSignal.DeadGroupHasId(groupId))
                return;

            _signalBus.TryUnsubscribe<EventsSystem.Triggers.GroupDiedSignal>(OnGroupDiedSignal);
            _signalBus.TryUnsubscribe<EventsSystem.Triggers.VirtualGroupDiedSignal>(OnVirtualGroupDiedSignal);

            Complete();
        }

        /// <summary>
        /// Mirrors the virtual-group handler: it filters by groupId and removes both subscriptions
        /// before Complete.
        /// </summary>
        private void OnGroupDiedSignal(EventsSystem.Triggers.GroupDiedSignal groupDiedSignal)
        {
            if (!groupDiedSignal.DeadGroupHasId(groupId))
                return;

            _signalBus.TryUnsubscribe<EventsSystem.Triggers.GroupDiedSignal>(OnGroupDiedSignal);
            _signalBus.TryUnsubscribe<EventsSystem.Triggers.VirtualGroupDiedSignal>(OnVirtualGroupDiedSignal);

            Complete();
        }


        /// <summary>
        /// Empty or destroyed groups are skipped. Completion requires the group's average HP to
        /// equal its average max HP exactly, for example 80 of 80, after which the handler
        /// detaches.
        /// </summary>
        private void HandleGroupHpChanged(Group group)
        {
            if (!group || group.Characters == null || group.Characters.Count == 0)
                return;

            if (group.HasId(groupId))
            {
                var averageHp = group.GetAverageHp();
                var averageMaxHp = group.GetAverageMaxHp();
                if (averageHp == averageMaxHp)
                {
                    Group.OnGroupHpChanged -= HandleGroupHpChanged;
                    Complete();
                }
            }
        }

        /// <summary>
        /// A Full objective ignores cancels with TargetValue below 1, and a Partial one ignores
        /// those at 1 or above; for example, 0.5 with Full returns early. The
        /// couldBePartiallyAdapted and biggestBuildingInAdaptation flags, when set, require the
        /// matching flag on the signal.
        /// </summary>
        private void HandleCancelAdaptation(CancelAdaptationSignal cancelAdaptationSignal)
        {
            if (cancelAdaptationSignal.Building.PartialBuildingHandler.TargetValue < 1 &&
                adaptationType == AdaptationType.Full)
                return;

            if (cancelAdaptationSignal.Building.PartialBuildingHandler.TargetValue >= 1 &&
                adaptationType == AdaptationType.Partial)
                return;

            if (couldBePartiallyAdapted && !cancelAdaptationSignal.CouldBePartiallyAdapted)
                return;

            if (biggestBuildingInAdaptation && !cancelAdaptationSignal.IsBiggestAdapted)
                return;

            _signalBus.Unsubscribe<CancelAdaptationSignal>(HandleCancelAdaptation);

            Complete();
        }

        /// <summary>
        /// Any partial adaptation start completes the objective; the building argument is not
        /// checked.
        /// </summary>
        private void HandleStartPartialAdaptation(Building obj)
        {
            PartialAdaptCursor.OnStartPartialAdaptation -= HandleStartPartialAdaptation;
            Complete();
        }

        /// <summary>
        /// Each produced part is checked. The loop stops once a part reaches the required amount,
        /// so Complete runs only once.
        /// </summary>
        private void OnProduceResources(ProduceResourcesSignal obj)
        {
            foreach (var productionDataPart in obj.ProfitList)
            {
                // UpdateResourceObjectiveData has already called Complete when it returns true, so
                // only the unsubscribe remains.
                if (UpdateResourceObjectiveData(productionDataPart.type, productionDataPart.amount))
                {
                    _signalBus.TryUnsubscribe<ProduceResourcesSignal>(OnProduceResources);
                    break;
                }
            }
        }

        /// <summary>
        /// Only ConstructBuilding is expected here; buildingObjectiveData decides completion, and
        /// the subscription is removed when it reports true.
        /// </summary>
        private void StructureStateChanged(StructureStateChangedSignal signal)
        {
            bool completeCondition = false;
            if (objectiveType == ObjectiveType.ConstructBuilding)
            {
                completeCondition = buildingObjectiveData.OnStructureStateChanged(signal);
            }
            else
            {
                throw new ArgumentOutOfRangeException();
            }

            if (completeCondition)
            {
                _signalBus.Unsubscribe<StructureStateChangedSignal>(StructureStateChanged);
            }
        }

        /// <summary>
        /// Both the update listener and the drop listener are removed before completing, so no
        /// further drop markers are spawned.
        /// </summary>
        private void CheckCollectedScientificMaterials(float collectedSciMaterials)
        {
            if (collectedSciMaterials >= scientificMaterialsToCollect)
            {
                ResearchController.OnSciMaterialsUpdated -= CheckCollectedScientificMaterials;
                _signalBus.TryUnsubscribe<ResourceDroppedSignal>(CheckIfSciMaterialDropped);
                Complete();
            }
        }

        /// <summary>
        /// Requires both an unlock and an id match; a change to another content id, or a lock, is
        /// ignored.
        /// </summary>
        private void CheckIsContentUnlocked(ContentState changedContentState)
        {
            if (changedContentState.Unlocked && changedContentState.Id == contentId)
            {
                SaveHandler.SaveData.ContentStateController.OnContentStateChanged -= CheckIsContentUnlocked;
                Complete();
            }
        }

        /// <summary>
        /// Compares each completed research with researchIdToComplete and detaches on the first
        /// match.
        /// </summary>
        private void OnResearchCompletedId(ResearchID completedResearchId)
        {
            if (completedResearchId == researchIdToComplete)
            {
                ResearchController.OnResearchCompletedId -= OnResearchCompletedId;
                Complete();
            }
        }

        /// <summary>
        /// Checks the current view state first and subscribes to layer updates only when the
        /// scavenge group is inactive.
        /// </summary>
        private bool IsScavengeViewEnabled()
        {
            if (ViewLayersController.ViewLayersData.IsLayerGroupActive(ViewLayerGroupId.ScavengeGroup))
                return true;

            _viewLayersController.OnLayersUpdated += OnLayersChange;
            return false;
        }

        /// <summary>
        /// Completes on the first layer update in which the scavenge group becomes active.
        /// </summary>
        private void OnLayersChange(ViewLayersData viewLayersData)
        {
            if (viewLayersData.IsLayerGroupActive(ViewLayerGroupId.ScavengeGroup))
            {
                _viewLayersController.OnLayersUpdated -= OnLayersChange;
                Complete();
            }
        }

        /// <summary>
        /// Any broadcast completes the objective; the handler detaches first.
        /// </summary>
        private void OnBroadcastMade()
        {
            TransmissionManager.OnMakeBroadcast -= OnBroadcastMade;
            Complete();
        }

        /// <summary>
        /// Added to OnComplete by Run, so finishing the objective stops crates being added to
        /// further buildings.
        /// </summary>
        private void CompleteOnSquadEnterAbandoned()
        {
            Building.OnSquadEnterAbandonedBuilding -= OnSquadArrivedToScavengeBuilding;
        }

        /// <summary>
        /// Each counted arrival adds required value divided by buildingCountToVisit crates of 1
        /// unit each; for example, 10 over 2 buildings gives 5, and 7 over 2 truncates to 3. The
        /// counter is raised after the insert.
        /// </summary>
        public void OnSquadArrivedToScavengeBuilding(Building building)
        {
            if (buildingCountToVisitState >= buildingCountToVisit)
                return;

            var resourceObjective = resourceObjectiveData.requiredResource;
            var abandonedBuildingResourcesToInsert = new List<ResourceCrate>();
            for (int i = 0, requiredResourcesCount = (int)(resourceObjective.value / buildingCountToVisit);
                 i < requiredResourcesCount;
                 i++)
            {
                var resourceId = resourceObjective.resourceType;
                var resourcesForInsert = 1;
                abandonedBuildingResourcesToInsert.Add(new ResourceCrate(resourceId, resourcesForInsert));
            }

            building.AddResourcesToBuilding(abandonedBuildingResourcesToInsert);

            UpdateDescription();

            buildingCountToVisitState++;
        }

        private void AssignOnResourceFoundInBuilding()
        {
            Building.OnResourceFoundInBuilding += OnResourceFoundInBuilding;
        }

        /// <summary>
        /// Each found crate advances progress, and the handler detaches once the requirement is
        /// met.
        /// </summary>
        private void OnResourceFoundInBuilding(Building building, ResourceCrate obj)
        {
            if (UpdateResourceObjectiveData(obj.ResourceID, obj.Quantity))
                Building.OnResourceFoundInBuilding -= OnResourceFoundInBuilding;
        }

        /// <summary>
        /// Each stockroom addition is fed into the shared progress check.
        /// </summary>
        private void OnResourcesCrateCollected(ResourceAddedToStockroomSignal signal)
        {
            ResourceID resourceId = signal.ID;
            float quantity = signal.Quantity;
            if (UpdateResourceObjectiveData(resourceId, quantity))
                _signalBus.TryUnsubscribe<ResourceAddedToStockroomSignal>(OnResourcesCrateCollected);
        }

        /// <summary>
        /// The shared progress path for all resource types. The description is refreshed only when
        /// the quantity actually changed, but CheckCondition is evaluated on every call. It returns
        /// true after Complete so that the caller can unsubscribe.
        /// </summary>
        private bool UpdateResourceObjectiveData(ResourceID resourceID, float quantity)
        {
            bool resourceAmountIsUpdated = resourceObjectiveData.requiredResource.TryUpdateQuantityState(resourceID, quantity);

            if (resourceAmountIsUpdated)
            {
                UpdateDescription();
            }

            var completeCondition = resourceObjectiveData.requiredResource.CheckCondition();

            if (!completeCondition)
                return false;

            Complete();
            return true;
        }

        private void HandleCreateSquad(GroupCreateSignal signal)
        {
            // Only squads of the Player fraction count.
            if (signal.Group.Fraction != Fraction.Player)
                return;

            // Stops after the first player squad, so later squads do not complete the objective
            // again.
            _signalBus.Unsubscribe<GroupCreateSignal>(HandleCreateSquad);
            Complete();
        }

        /// <summary>
        /// Reacts to any change to a time other than night. It completes only if at least one
        /// adapted building and one squad exist; otherwise it waits for the next change.
        /// </summary>
        private void IsSurvivedNight(TimesOfDayContainer.TimeOfDay newTimeOfDay)
        {
            if (newTimeOfDay.TimeOfDayType == TimeOfDayType.Night)
                return;

            if (BuildingsController.AdaptedBuildingsCount > 0 && SquadsController.AllSquadCount > 0)
            {
                TimeController.OnTimeOfDayChanged -= IsSurvivedNight;
                Complete();
            }
        }

        /// <summary>
        /// A missing marker returns silently with nothing wired. Specific place types set up their
        /// own completion first, then jump to Street for the shared marker handling.
        /// </summary>
        private void HandleSendToMarker(MarkersController markersController)
        {
            EventMarker marker = markersController.GetMarkerById(markerId);
            if (!marker)
                return;

            switch (marker.ExactPlaceType)
            {
                // Only records the building; unlike AbandonedBuilding, no entry event is
                // subscribed here.
                case PlaceTypeToSpawn.AdaptedBuilding:
                    buildingObjectiveData.SetBuildingToEnter((Building)marker.Clickable);
                    goto case PlaceTypeToSpawn.Street;

                case PlaceTypeToSpawn.AbandonedBuilding:
                    buildingObjectiveData.SetBuildingToEnter((Building)marker.Clickable);
                    Building.OnSquadEnterAbandonedBuilding += buildingObjectiveData.OnAbandonedBuildingEnter;
                    goto case PlaceTypeToSpawn.Street;

                case PlaceTypeToSpawn.AbandonedVehicle:
                    _vehicleToTake = (Vehicle)marker.Clickable;
                    VehiclesController.OnAbandonedVehicleTaken += OnAbandonedVehicleEnter;
                    goto case PlaceTypeToSpawn.Street;
                case PlaceTypeToSpawn.ExpeditionTile:
                    ExpeditionTilerTile.OnSquadEnterExpeditionTile += OnEnterExpeditionTile;
                    goto case PlaceTypeToSpawn.Street;

                case PlaceTypeToSpawn.Street:
                case PlaceTypeToSpawn.Tree:
                case PlaceTypeToSpawn.LandType:
                case PlaceTypeToSpawn.Squad:
                case PlaceTypeToSpawn.Horde:
                case PlaceTypeToSpawn.Marker:
                case PlaceTypeToSpawn.EdgeOfMap:
                case PlaceTypeToSpawn.SpecificGroup:
                case PlaceTypeToSpawn.Object:
                case PlaceTypeToSpawn.Building:
                    // A radius marker completes the objective when its collider is entered; every
                    // marker type also hides on completion through OnComplete.
                    if (marker.AddRadiusToMarker)
                    {
                        marker.AddActionOnEnterCollider(Complete);
                    }
                    OnComplete += () => { OnCompleteWithMarker(marker); };
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The marker is looked up by markerId on every tile entry, and only an entry whose tile
        /// coords equal the marker's assigned coords completes the objective.
        /// </summary>
        private void OnEnterExpeditionTile(ExpeditionTilerTile expeditionTile)
        {
            EventMarker eventMarker = _markersController.GetMarkerById(markerId);
            if (eventMarker)
            {
                if (eventMarker.AssignedExpeditionTileCoords.Equals(expeditionTile.Coords))
                {
                    ExpeditionTilerTile.OnSquadEnterExpeditionTile -= OnEnterExpeditionTile;
                    Complete();
                }
            }
        }

        /// <summary>
        /// The null check covers a vehicle destroyed after it was stored, and the comparison is by
        /// reference to the marker's vehicle.
        /// </summary>
        private void OnAbandonedVehicleEnter(Vehicle enteredVehicle)
        {
            if (_vehicleToTake && _vehicleToTake == enteredVehicle)
            {
                VehiclesController.OnAbandonedVehicleTaken -= OnAbandonedVehicleEnter;
                Complete();
            }
        }

        private void OnCompleteWithMarker(EventMarker marker)
        {
            if (!doNotDestroyMarkerOnComplete)
                marker.Hide();
        }

        private void OnSquadReturnResourcesToStockRoom(Building stockroom)
        {
            if (stockroom == buildingObjectiveData.BuildingToEnter)
                Complete();
        }

        public void UpdateDescription()
        {
            OnUpdateDescription?.Invoke();
        }

        private void OnSquadSelected(Group squad)
        {
            SquadsController.OnSquadSelected -= OnSquadSelected;
            Complete();
        }

        /// <summary>
        /// The order matters: signals are dropped and Completed is set before OnComplete runs, so
        /// its listeners already see Completed as true.
        /// </summary>
        public void Complete()
        {
            UnsubscribeSignals();
            MarkAsCompleted();
            OnComplete?.Invoke();
            EventsSystemController.PrintLog($"objective {id} completed");
        }

        /// <summary>
        /// Only the living-space type needs cleanup here; other types detach inside their own
        /// handlers.
        /// </summary>
        private void UnsubscribeSignals()
        {
            if (ObjectiveType == ObjectiveType.AdaptLivingSpaceForCivilians)
            {
                _signalBus.TryUnsubscribe<WorkersAmountChangedSignal>(buildingObjectiveData
                    .UpdateCitizensToAccommodate);
                _signalBus.TryUnsubscribe<SoldiersAmountChangedSignal>(buildingObjectiveData
                    .UpdateCitizensToAccommodate);
            }
        }

        public void MarkAsCompleted()
        {
            Completed = true;
        }

        /// <summary>
        /// Each case has a guard, so a null callback makes its case fail to match and nothing runs;
        /// for example, CollectResource with onResourceType null does nothing. Any other type is
        /// ignored.
        /// </summary>
        public static void InvokeActionDependOnType(ObjectiveType objectiveType,
            Action onConstructType = null, Action onDefeatInfectedType = null,
            Action onResourceType = null, Action onAdaptType = null)
        {
            switch (objectiveType)
            {
                case ObjectiveType.ConstructBuilding when onConstructType != null:
                    onConstructType();
                    break;
                case ObjectiveType.DefeatInfected when onDefeatInfectedType != null:
                    onDefeatInfectedType();
                    break;
                case ObjectiveType.CollectResource when onResourceType != null:
                case ObjectiveType.SendSquadToScavengeBuilding when onResourceType != null:
                case ObjectiveType.ProduceResource when onResourceType != null:
                    onResourceType();
                    break;
                case ObjectiveType.AdaptBuilding when onAdaptType != null:
                case ObjectiveType.AdaptLivingSpaceForCivilians when onAdaptType != null:
                    onAdaptType();
                    break;
            }
        }

        /// <summary>
        /// A dropped scientific material gets a street marker at the drop position, and a pickup
        /// watcher is registered for it.
        /// </summary>
        private void CheckIfSciMaterialDropped(ResourceDroppedSignal signal)
        {
            if (signal.Resource == ResourceID.res_scientificmaterial)
            {
                _markersController.SpawnMarker(signal.Position, DroppedSciMatMarkerId, false, null,
                    PlaceTypeToSpawn.Street, "mission_tutorial_research_radio");
                Group.ResourcesUpdatedInGroup += CheckIfSciMaterialPickedUp;
            }
        }

        /// <summary>
        /// Once any group holds the material in a container or a member's hands, the dropped marker
        /// is hidden and the watcher is removed, but only if that marker is found.
        /// </summary>
        private void CheckIfSciMaterialPickedUp(Group group)
        {
            var scientificMaterial = ResourceID.res_scientificmaterial;
            if (group.HaveResourceInAnyContainerOrMemberHands(scientificMaterial))
            {
                EventMarker marker = _markersController.GetMarkerById(DroppedSciMatMarkerId);
                if (marker)
                {
                    Group.ResourcesUpdatedInGroup -= CheckIfSciMaterialPickedUp;
                    marker.Hide();
                }
            }
        }
    }
}
