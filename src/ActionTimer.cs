/*
 * Serializable value that stores an end hour and end day plus two string ids. Json.NET sets the
 * private setters through JsonProperty when deserializing.
 */
using System;
using Newtonsoft.Json;

[Serializable]


public struct ActionTimer
{
    [JsonProperty] public float EndHour { get; private set; }
    [JsonProperty] public int EndDay { get; private set; }
    [JsonProperty] public string ActionToRunId { get; private set; }
    [JsonProperty] public string Id { get; private set; }

    public ActionTimer(float endHour, int endDay, string actionToRunId, string timerId)
    {
        EndHour = endHour;
        EndDay = endDay;
        ActionToRunId = actionToRunId;
        Id = timerId;
    }
}
