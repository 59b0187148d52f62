/*
 * Saves and restores the events system: missions, their objectives, event groups, the event pool,
 * active events, timers, limiter settings and map markers. On save it carries the appeared,
 * completed and failed ids over from the current save data, then lets the data object capture the
 * controller's live state. Load runs the restore steps in a fixed sequence. Within each mission,
 * objective progress is written before the mission is initialized, and objective states are
 * applied after. Markers are restored separately through LoadActiveMarkers, which Load does not
 * call.
 */
using System;
using EventsSystem;
using EventsSystem.Missions;
using EventsSystem.Objectives;
using Gameplay.ObjectOnMap;
using Gameplay.Rebuilding;
using Gameplay.Vehicles;
using Sirenix.Utilities;
using Zenject;

namespace Serialization.SaveLoaders
{
    public class EventsSavedLoader : SerializableType
    {
        [Inject] private EventsSystemController _eventsSystemController;
        [Inject] private PlaceableObjectsController _placeableObjectsController;
        [Inject] private Controllers.VehiclesController _vehiclesController;

        /// <summary>
        /// Raised for each objective that the save marks as completed, right after the objective is
        /// marked.
        /// </summary>
        public Action<Objective> OnLoadCompletedObjective;
        
        /// <summary>
        /// The id lists are copied from the save data loaded earlier, not from the controller.
        /// SaveEventsData then adds the controller's current state before the result is stored on
        /// the outgoing save.
        /// </summary>
        public override void InitSerializedObjectInfo(OnSaveSignal saveSignal)
        {
            var currentSaveData = SaveHandler.SaveData;
            var newEventsData = new EventsSystemSerializedData();

            foreach (var appearedEventId in currentSaveData.EventsSystemSerializedData._appearedEvents)
            {
                newEventsData.AddAppearedEventId(appearedEventId);
            }

            foreach (var missionCompletedId in currentSaveData.EventsSystemSerializedData._missionsCompleted)
            {
                newEventsData.AddCompletedMissionId(missionCompletedId);
            }
            
            foreach (var missionFailedId in currentSaveData.EventsSystemSerializedData._missionsFailed)
            {
                newEventsData.AddFailedMissionId(missionFailedId);
            }

            newEventsData.SaveEventsData(_eventsSystemController);
            
            saveSignal.SaveData.SetEventsSystemSerializedData(newEventsData);
        }

        public override void Load()
        {
            LoadActiveMissions();
            LoadEventsGroupsInfo();
            LoadEventPool();
            LoadActiveEvents();

            // Timers are replaced only when the save holds a timer collection; otherwise the
            // controller keeps its current timers.
            if (SaveHandler.SaveData.EventsSystemSerializedData.ActiveTimers != null)
            {
                _eventsSystemController.activeTimers = SaveHandler.SaveData.EventsSystemSerializedData.ActiveTimers;
            }
            
            _eventsSystemController.EventsLimiter.SetWaitTime(SaveHandler.SaveData.EventsSystemSerializedData.EventsLimiterWaitTime);
            _eventsSystemController.EventsLimiter.AvailableSlots = SaveHandler.SaveData.EventsSystemSerializedData.EventsLimiterAvailableSlots;
        }

        void LoadActiveMissions()
        {
            foreach (MissionSerializedData activeSerializedMission in SaveHandler.SaveData.EventsSystemSerializedData.ActiveMissions)
            {
                // Each mission is loaded fresh by id. Saved progress is written into its
                // objectives before InitMission, and completed or pending states are applied only
                // after the mission is registered.
                Mission loadedMission = EventsSystem.EventsSystemSerializer.LoadMission(activeSerializedMission.MissionId);

                loadedMission.TimeToResolve = activeSerializedMission.TimeToResolve;
                LoadObjectiveValues(activeSerializedMission, ref loadedMission);
                
                _eventsSystemController.InitMission(loadedMission);
                
                HandleObjectiveStates(activeSerializedMission, ref loadedMission);
            }
        }

        void LoadEventsGroupsInfo()
        {
            foreach (var serializedGroupInfoPair in SaveHandler.SaveData.EventsSystemSerializedData.GroupsInfo)
            {
                _eventsSystemController.EventsGroupsInfoContainer.Add(serializedGroupInfoPair.Key, serializedGroupInfoPair.Value);
            }
        }

        /// <summary>
        /// Copies each saved objective value onto the matching objective by id, choosing the field
        /// by objective type: building count, killed hordes or required resource state. The fourth
        /// type gets no action. The (int) casts drop any fractional part, so a saved 2.9 becomes 2.
        /// </summary>
        void LoadObjectiveValues(MissionSerializedData activeSerializedMission, ref Mission loadedMission)
        {
            foreach (ObjectiveSerializedData objectiveState in activeSerializedMission.ObjectivesStates)
            {
                foreach (ObjectiveExpression missionObjectiveExpression in loadedMission.ObjectiveExpressions)
                {
                    if (objectiveState.Id == missionObjectiveExpression.objectiveId)
                    {
                        var objective = missionObjectiveExpression.objective;
                        
                        Objective.InvokeActionDependOnType(objective.ObjectiveType,
                            () => { objective.buildingObjectiveData.buildingCountToFinishState =
                                (int) objectiveState.CurrentValue; },
                            () => { objective.hordeObjectiveData.killedHordesCount = (int) objectiveState.CurrentValue; },
                            () => { objective.resourceObjectiveData.requiredResource.state = objectiveState.CurrentValue; },
                            null
                        );
                    }
                }
            }
        }
        
        /// <summary>
        /// Completed objectives are marked and reported through OnLoadCompletedObjective.
        /// Objectives that are not complete are re-initialized on the controller so they track
        /// progress again.
        /// </summary>
        void HandleObjectiveStates(MissionSerializedData activeSerializedMission, ref Mission loadedMission)
        {
            foreach (ObjectiveSerializedData objectiveState in activeSerializedMission.ObjectivesStates)
            {
                foreach (ObjectiveExpression missionObjectiveExpression in loadedMission.ObjectiveExpressions)
                {
                    if (objectiveState.Id != missionObjectiveExpression.objectiveId)
                    {
                        continue;
                    }
                    
                    var objective = missionObjectiveExpression.objective;
                    if (objectiveState.Completed == true)
                    {
                        objective.MarkAsCompleted();
                        
                        OnLoadCompletedObjective?.Invoke(objective);
                    }
                    else
                    {
                        _eventsSystemController.InitMissionObjective(loadedMission, objective);
                    }
                }
            }
        }

        /// <summary>
        /// Spawns every saved marker, attaching a clickable when one can be resolved. Saved types
        /// derived from Structure are looked up among placeable objects, and exactly Vehicle is
        /// looked up among vehicles. Any other type, a null type or a failed lookup spawns the
        /// marker with no clickable.
        /// </summary>
        public void LoadActiveMarkers()
        {
            foreach (var serializedMarker in SaveHandler.SaveData.EventsSystemSerializedData.ActiveMarkers)
            {
                string clickableId = serializedMarker.ClickableId;
                
                GameInput.IClickable clickable = null;
                if (serializedMarker.ClickableType != null)
                {
                    if (serializedMarker.ClickableType.IsSubclassOf(typeof(Structure)))
                    {
                        clickable = _placeableObjectsController.GetStructureByIdAndType(clickableId, serializedMarker.ClickableType);
                    }
                    else if (serializedMarker.ClickableType == typeof(Vehicle))
                    {
                        clickable = _vehiclesController.GetVehicleById(clickableId);
                    }
                }
                
                _eventsSystemController.MarkersController.SpawnMarker(
                    serializedMarker.Position, serializedMarker.Id, serializedMarker.Hidden, clickable, 
                    serializedMarker.PlaceTypeToSpawn, serializedMarker.MissionId, serializedMarker.SpawnSettings
                );
            }
        }

        /// <summary>
        /// A null pool leaves the controller's pool as it is. Ids already present are skipped, so
        /// loading never adds a pool entry twice.
        /// </summary>
        void LoadEventPool()
        {
            if (SaveHandler.SaveData.EventsSystemSerializedData.EventPool == null)
            {
                return;
            }
            
            foreach (var eventPoolId in SaveHandler.SaveData.EventsSystemSerializedData.EventPool)
            {
                if (_eventsSystemController.EventsPool.Exists(x => x.Id == eventPoolId))
                {
                    continue;
                }
                
                _eventsSystemController.LoadAndAddToEventPool(eventPoolId);
            }
        }

        /// <summary>
        /// Events the controller already reports as launched are skipped. The others are added to
        /// the active list from their drafts.
        /// </summary>
        void LoadActiveEvents()
        {
            if (SaveHandler.SaveData.EventsSystemSerializedData.ActiveEvents == null)
            {
                return;
            }
            
            foreach (var activeEventID in SaveHandler.SaveData.EventsSystemSerializedData.ActiveEvents)
            {
                if (_eventsSystemController.IsEventLaunched(activeEventID))
                {
                    continue;
                }

                _eventsSystemController.AddActiveEventToList(_eventsSystemController.GetEventDraftByID(activeEventID));
            }
        }
    }
}
