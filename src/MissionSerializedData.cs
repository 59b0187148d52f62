/*
 * Saves a mission's id, remaining resolve time and the state of each of its objectives.
 */
using System;
using System.Collections.Generic;
using EventsSystem.Missions;
using Newtonsoft.Json;

[Serializable]
public class MissionSerializedData
{
    [JsonProperty]
    public float TimeToResolve;

    [JsonProperty]
    private List<ObjectiveSerializedData> _objectivesStates;

    /// <summary>
    /// Order -2 writes MissionId before the members that have no explicit order.
    /// </summary>
    [JsonProperty(Order = -2)]
    public string MissionId { get; private set; }

    [JsonIgnore]
    public IReadOnlyList<ObjectiveSerializedData> ObjectivesStates => _objectivesStates;

    public MissionSerializedData()
    {
    }

    public MissionSerializedData(Mission mission)
    {
        MissionId = mission.Id;
        TimeToResolve = mission.TimeToResolve;

        // One entry per objective expression, in the same order, which lets loading code match
        // them by index.
        _objectivesStates = new List<ObjectiveSerializedData>();
        for (var i = 0; i < mission.ObjectiveExpressions.Count; i++)
        {
            var objective = mission.ObjectiveExpressions[i];
            _objectivesStates.Add(new ObjectiveSerializedData(objective.objective));
        }
    }
}
