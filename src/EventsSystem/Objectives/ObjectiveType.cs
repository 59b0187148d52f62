/*
 * Lists the objective kinds, from adapting or constructing buildings to squad orders, combat,
 * resources, research and healing or killing groups; StringEnumConverter keeps their JSON form as
 * names.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EventsSystem.Objectives
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ObjectiveType
    {
        AdaptBuilding,
        ConstructBuilding,
        DeconstructBuilding,
        SelectSquad,
        CreateSquad,
        SendToMarker,
        SendSquadToScavengeBuilding,
        TakeOverVehicle,
        DefeatInfected,
        CollectResource,
        ProduceResource,
        SurviveNight,
        AssignWorkers,
        AdaptLivingSpaceForCivilians,
        MakeBroadcast,
        EnableScavengeView,
        CompleteResearch,
        UnlockContent,
        ScavengeResource,
        CollectScientificMaterials,
        Condition,
        CancelAdaptation,
        StartPartialAdaptation,
        HealGroup,
        KillGroup
    }
}
