/*
 * Names the game occurrences an event trigger can react to, including squad movement, hordes,
 * resources, research, group HP changes and weather; StringEnumConverter makes JSON store these
 * names rather than numbers.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EventsSystem.Triggers
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum TriggerType
    {
        GameStarted,             
        ScavengeStarted,
        RunningOutStorageSpace,
        VehicleSpotted,
        SquadArrivedToMarker,
        HordeSpotted,
        SquadIsInDistance,
        ResourceFound,
        ResearchCompleted,
        AllHordesKilledInEnterable,
        SquadLeftEnterableWithInfected,
        GroupIsDead,
        CharactersInsideUpdated,
        FullAdaptBigBuilding,
        ImmigrantsConverted,
        GroupAttacked,
        ScavengingOnExpedition,
        WeatherChanged,
        GroupHpChanged,
        PlayerGroupHpChanged,
        OnAntennaCreated,
        ChildBorn,
        CharacterHpLoss,
        ScavengingSpecificExpeditionTile
    }
}
