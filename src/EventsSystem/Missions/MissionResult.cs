/*
 * Mission outcomes: Success, Fail or Undecided, stored in JSON by name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EventsSystem.Missions
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum MissionResult
    {
        Success,
        Fail,
        Undecided
    }
}
