/*
 * Names the kinds of condition an event can check, such as time, counts, completion, weather and
 * resources; JSON stores them by name through StringEnumConverter.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EventsSystem.Conditions
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ConditionType
    {
        Hour,                       
        Day,                    
        SquadCount,
        ActiveObjectivesCount,
        EventComplete,
        ResearchFinished,
        SomeoneDied,
        WeatherType,
        NotRecommendedPlace,
        PercentOfAvailableWorkers,
        AvailableWorkersCount,
        HasResource,
        DependOnSunSystem,
        MissionComplete,
        ActionDidNotHappen,
        BuildType,
        ContentUnlocked,
        DuringDay,
        DuringNight,
        Command
    }
}
