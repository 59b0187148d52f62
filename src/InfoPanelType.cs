/// <summary>
/// Lists the kinds of info panel, starting with none, mostly in lowercase names.
/// </summary>
public enum InfoPanelType
{
    none,
    structure,
    building_in_progress,
    abandoned_car,
    squads,
    groups,
    civilians,
    areaWork,
    demolishWork,
    adapted_buildingSecond,
    structure_in_repair,
    ruined_structure,
    expedition_tile,
    swarm,
    deadaptation,
    vehicle_in_repair,
    virtual_group
}
