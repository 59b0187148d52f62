/*
 * Saves an objective's id, its completion state and a progress value chosen by the objective's
 * type.
 */
using System;
using EventsSystem.Objectives;
using Newtonsoft.Json;

[Serializable]
public class ObjectiveSerializedData
{
    [JsonProperty]
    public string Id { get; private set; }

    [JsonProperty]
    public bool Completed { get; private set; }

    [JsonProperty]
    public float CurrentValue { get; private set; }

    public ObjectiveSerializedData() { }

    public ObjectiveSerializedData(Objective objective)
    {
        Id = objective.Id;
        Completed = objective.Completed;

        // The three callbacks copy the building count, killed-horde count or resource state for
        // their objective types; the fourth slot is null, so no callback is given for that case.
        Objective.InvokeActionDependOnType
        (
            objective.ObjectiveType,
            () => CurrentValue = objective.buildingObjectiveData.buildingCountToFinishState,
            () => CurrentValue = objective.hordeObjectiveData.killedHordesCount,
            () => CurrentValue = objective.resourceObjectiveData.requiredResource.state,
            null
        );
    }
}
