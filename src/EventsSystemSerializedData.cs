/*
 * Holds the event system's save data in two parts. After Init, static controller events keep the
 * appeared-event, completed-mission and failed-mission histories current. SaveEventsData takes a
 * snapshot of active missions, markers, group info, the event pool, active events, timers and
 * limiter state. Read-only views expose the snapshot to loading code, while JSON reads and writes
 * the private fields directly.
 */
using System.Collections.Generic;
using System.Linq;
using EventsSystem;
using EventsSystem.Missions;
using EventsSystem.Objectives;
using Gameplay.ObjectsSearching;
using Newtonsoft.Json;
using UnityEngine;

public class EventsSystemSerializedData
{
    [JsonProperty] public readonly List<string> _appearedEvents = new List<string>();
    [JsonProperty] public readonly List<string> _missionsCompleted = new List<string>();
    [JsonProperty] public readonly List<string> _missionsFailed = new List<string>();

    [JsonProperty]
    private List<string> _eventPool;

    [JsonProperty]
    private List<string> _activeEvents;

    [JsonProperty]
    private List<MissionSerializedData> _activeMissions;

    [JsonProperty]
    private List<EventMarkerSerializedData> _activeMarkers;

    [JsonProperty]
    private Dictionary<string, GroupSerializedInfo> _groupsInfo = new Dictionary<string, GroupSerializedInfo>();

    [JsonProperty]
    public List<ActionTimer> ActiveTimers;

    [JsonProperty]
    public float EventsLimiterWaitTime;

    [JsonProperty]
    public int EventsLimiterAvailableSlots;

    [JsonIgnore] public IReadOnlyList<EventMarkerSerializedData> ActiveMarkers => _activeMarkers;
    [JsonIgnore] public IReadOnlyList<MissionSerializedData> ActiveMissions => _activeMissions;

    [JsonIgnore]
    public IReadOnlyDictionary<string, GroupSerializedInfo> GroupsInfo => _groupsInfo;

    [JsonIgnore]
    public IReadOnlyList<string> EventPool => _eventPool;

    [JsonIgnore]
    public IReadOnlyList<string> ActiveEvents => _activeEvents;

    /// <summary>
    /// Must run before events fire; without it the history lists receive nothing from the
    /// controller events.
    /// </summary>
    public void Init()
    {
        EventsSystemController.OnEventAppeared += AddAppearedEventId;
        EventsSystemController.OnMissionComplete += OnMissionComplete;
    }

    public bool IsEventAppeared(string eventId) => _appearedEvents.Contains(eventId);
    public bool IsMissionCompleted(string missionId) => _missionsCompleted.Contains(missionId);

    /// <summary>
    /// Success and Fail are recorded, Undecided is ignored, and any other value throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    private void OnMissionComplete(string missionId, MissionResult result)
    {
        switch (result)
        {
            case MissionResult.Success:
                AddCompletedMissionId(missionId);
                break;
            case MissionResult.Fail:
                AddFailedMissionId(missionId);
                break;
            case MissionResult.Undecided:
                break;
            default:
                throw new System.ArgumentOutOfRangeException(nameof(result), result, null);
        }
    }

    /// <summary>
    /// Unlike appeared events, mission ids are not checked for duplicates, so each report adds
    /// another entry.
    /// </summary>
    public void AddFailedMissionId(string missionId)
    {
        _missionsFailed.Add(missionId);
    }

    public void AddCompletedMissionId(string missionId)
    {
        _missionsCompleted.Add(missionId);
    }

    /// <summary>
    /// Ids already present are skipped, so the list holds each appeared event at most once.
    /// </summary>
    public void AddAppearedEventId(string eventId)
    {
        if (!IsEventAppeared(eventId))
            _appearedEvents.Add(eventId);
    }

    /// <summary>
    /// Every collection is rebuilt on each call, so the snapshot reflects only the controller's
    /// state at call time.
    /// </summary>
    public void SaveEventsData(EventsSystemController eventsSystemController)
    {
        _activeMissions = new List<MissionSerializedData>();
        for (var i = 0; i < eventsSystemController.ActiveMissions.Count; i++)
        {
            Mission mission = eventsSystemController.ActiveMissions[i];
            _activeMissions.Add(new MissionSerializedData(mission));
        }

        _activeMarkers = new List<EventMarkerSerializedData>();
        for (var i = 0; i < eventsSystemController.MarkersController.Objects.Count; i++)
        {
            ISearchableObject marker = eventsSystemController.MarkersController.Objects[i];
            var castedMarker = (EventMarker)marker;

            // A null entry is logged and skipped rather than stopping the save.
            if (castedMarker == null)
            {
                Debug.LogError($"Marker {marker} casted to eventMarker is null - {marker?.Type}");
                continue;
            }

            _activeMarkers.Add(new EventMarkerSerializedData(castedMarker));
        }

        // The same dictionary instance is cleared and refilled, copying the pairs in the source's
        // enumeration order.
        _groupsInfo.Clear();
        for (var i = 0; i < eventsSystemController.EventsGroupsInfoContainer.GroupSerializedInfos.Count; i++)
        {
            KeyValuePair<string, GroupSerializedInfo> groupsInfoPair = eventsSystemController.EventsGroupsInfoContainer
                .GroupSerializedInfos.ElementAt(i);

            _groupsInfo.Add(groupsInfoPair.Key, groupsInfoPair.Value);
        }

        _eventPool = new List<string>();
        // Bounded by EventsPoolCount, and only event ids are stored, not the drafts.
        for (var i = 0; i < eventsSystemController.EventsPoolCount; i++)
        {
            EventDraft @event = eventsSystemController.EventsPool[i];
            _eventPool.Add(@event.Id);
        }

        _activeEvents = new List<string>();
        for (var i = 0; i < eventsSystemController.ActiveEvents.Count; i++)
        {
            _activeEvents.Add(eventsSystemController.ActiveEvents[i].Id);
        }

        // The timers are copied into a new list, so later changes to the controller's list do not
        // affect this snapshot.
        ActiveTimers = new List<ActionTimer>(eventsSystemController.activeTimers);
        EventsLimiterWaitTime = eventsSystemController.EventsLimiter.WaitTime;
        EventsLimiterAvailableSlots = eventsSystemController.EventsLimiter.AvailableSlots;
    }
}
