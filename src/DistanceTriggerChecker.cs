/*
 * Runs distance-triggered events whenever SquadsController reports a squad update. For each event
 * with a SquadIsInDistance trigger, it resolves a reference point from the trigger's place type.
 * If that point is in the trigger's distance range from the squad's position, it asks the event
 * trigger manager to run the event. The injected controllers supply buildings, markers, groups and
 * object searches. The constructor subscribes to squad updates and Dispose unsubscribes.
 */
using System;
using System.Collections.Generic;
using EventsSystem;
using EventsSystem.Triggers;
using Gameplay.ObjectsSearching;
using Gameplay.Units;
using Gameplay.Units.Enemy;
using SpawnSystem;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;
using PlaceTypeToSpawn = SpawnSystem.SpawnSettings.PlaceTypeToSpawn;

public class DistanceTriggerChecker : IDisposable
{
    [Inject]
    private EventsSystemController _eventsSystemController;
    
    [Inject]
    private MarkersController _markersController;
    
    [Inject]
    private Controllers.BuildingsController _buildingsController;
    
    [Inject]
    private GroupsController _groupsController;
    
    [Inject]
    private ObjectsFinder _objectsFinder;

    private readonly SquadsController _squadsController;
    /// <summary>
    /// Reused for every object search to avoid allocating a new list per check; it is cleared
    /// before each search.
    /// </summary>
    private readonly List<ISearchableObject> _searchableObjectsBuffer = new();

    /// <summary>
    /// The subscription made here lasts until Dispose is called.
    /// </summary>
    [Inject]
    public DistanceTriggerChecker(SquadsController squadsController)
    {
        _squadsController = squadsController;

        _squadsController.OnUpdateSquad += CheckSquadDistance;
    }

    public void Dispose()
    {
        _squadsController.OnUpdateSquad -= CheckSquadDistance;
    }

    private void CheckSquadDistance(Group group)
    {
        CheckTriggerObjectDistance(group.Position, TriggerType.SquadIsInDistance);
    }
    
    private void CheckTriggerObjectDistance(Vector3 objPosition, TriggerType triggerType)
    {
        // A disabled events system skips all distance checks.
        if (_eventsSystemController.Disabled)
            return;
        
        var position = objPosition;
        var eventsByTrigger = _eventsSystemController.EventTriggerManager.GetEventsWithTriggerType(triggerType);
        for (var i = 0; i < eventsByTrigger.Count; i++)
        {
            var eventDraft = eventsByTrigger[i];
            var eventTriggers = eventDraft.triggers;
            for (var j = 0; j < eventTriggers.Count; j++)
            {
                var eventTrigger = eventTriggers[j];
                var placeTypeToSpawnForDistance = eventTrigger.placeFromWhichMeasureDistance;
                
                // Reset for each trigger so no point carries over from the previous one; if it
                // stays null, the trigger is skipped.
                Vector3? placeToSpawn = null;
                object objectRelatedToMarker = null;
                float distFromClosestObj = float.MaxValue;
                EventMarker eventMarker;

                switch (placeTypeToSpawnForDistance)
                {
                    case PlaceTypeToSpawn.AdaptedBuilding:
                        // Takes the first adapted building whose draft id matches, not the closest
                        // one.
                        for (int m = 0; m < _buildingsController.AdaptedBuildings.Count; m++)
                        {
                            var building = _buildingsController.AdaptedBuildings[m];
                            if (building.Draft.Id == eventTrigger.placeReferenceId)
                            {
                                placeToSpawn = building.Position;
                                break;
                            }
                        }
                        break;
                    
                    case PlaceTypeToSpawn.Marker:
                        eventMarker = _markersController.GetMarkerById(eventTrigger.markerId);
                        // Unity's implicit bool check on the marker, so a missing or destroyed
                        // marker gives no point.
                        if (eventMarker)
                        {
                            placeToSpawn = eventMarker.transform.position;
                        }

                        break;
                    
                    case PlaceTypeToSpawn.SpecificGroup:
                        // Picks the matching group closest to the squad. Squared distances keep
                        // the same order without a square root: groups 3 and 5 units away compare
                        // as 9 and 25, so the first is chosen.
                        distFromClosestObj = float.MaxValue;
                        for (var k = 0; k < _groupsController.Groups.Count; k++)
                        {
                            var group = _groupsController.Groups[k];
                            if (group.HasId(eventTrigger.placeReferenceId))
                            {
                                var dist = (position - group.Position).sqrMagnitude;
                                if (dist < distFromClosestObj)
                                {
                                    distFromClosestObj = dist;
                                    placeToSpawn = group.Position;
                                }
                            }
                        }
                        break;
                    
                    case PlaceTypeToSpawn.Object:
                        _searchableObjectsBuffer.Clear();
                        // Finds candidates by the trigger's search specification, then keeps the
                        // closest one. It also stores that object so it is passed on to the event.
                        _objectsFinder.Find(
                            eventTrigger.PlaceFromWhichMeasureDistanceSearchSpecification, 
                            _searchableObjectsBuffer);
                        distFromClosestObj = float.MaxValue;

                        for (var l = 0; l < _searchableObjectsBuffer.Count; l++)
                        {
                            var searchableObject = _searchableObjectsBuffer[l];
                            var dist = (position - searchableObject.Position).sqrMagnitude;
                            if (dist < distFromClosestObj)
                            {
                                distFromClosestObj = dist;
                                placeToSpawn = searchableObject.Position;
                                objectRelatedToMarker = searchableObject;
                            }
                        }
                        
                        break;

                    // These place types give no point, so triggers that use them never fire here.
                    case PlaceTypeToSpawn.Street:
                    case PlaceTypeToSpawn.AbandonedBuilding:
                    case PlaceTypeToSpawn.AbandonedVehicle:
                    case PlaceTypeToSpawn.Tree:
                    case PlaceTypeToSpawn.LandType:
                    case PlaceTypeToSpawn.Squad:
                    case PlaceTypeToSpawn.Horde:
                        break;

                    default:
                        // An unlisted place type throws, ending the check for all remaining
                        // triggers and events.
                        throw new ArgumentOutOfRangeException();
                }

                if (placeToSpawn.HasValue)
                {
                    IsTriggerInDistance(position, placeToSpawn.Value, eventTrigger, eventDraft, objectRelatedToMarker);
                }
            }
        }
    }

    private void IsTriggerInDistance(Vector3 pointA, 
        Vector3 pointB, 
        TriggerEvent triggerEvent, 
        EventDraft eventDraft, 
        object objectRelatedToMarker)
    {
        // Both bounds are inclusive, and a maxDistance of zero or less means there is no upper
        // bound. For example, min 5 and max 0 at distance 12 runs the event, while min 5 and max
        // 10 at distance 12 does not.
        var distance = Vector3.Distance(pointA, pointB);
        if (distance >= triggerEvent.minDistance)
        {
            if (triggerEvent.maxDistance <= 0 || distance <= triggerEvent.maxDistance)
            {
                _eventsSystemController.EventTriggerManager.RunEventByTrigger(eventDraft, triggerEvent, objectRelatedToMarker);
            }
        }
    }
}
