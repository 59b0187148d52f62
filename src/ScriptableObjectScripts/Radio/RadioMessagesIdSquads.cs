/*
 * Identifiers for squad radio voice lines, named with the rvoice_squad_ prefix except
 * rvoice_exchange_ready.
 */
namespace ScriptableObjectScripts.Radio
{
    public enum RadioMessagesIdSquads
    {
        /// <summary>
        /// Values are implicit, so inserting a member shifts every later value wherever they are
        /// stored as numbers.
        /// </summary>
        rvoice_squad_choose,
        rvoice_squad_go,
        rvoice_squad_negative,
        rvoice_squad_scavenge_found,
        rvoice_squad_fullloaded,
        rvoice_squad_building_clear,
        rvoice_squad_horde_spotted,
        rvoice_squad_attack,
        rvoice_squad_surrounded,
        rvoice_squad_scavenging_infected,
        rvoice_squad_nofood_warning,
        rvoice_squad_nofood_dead,
        rvoice_squad_vehicle_refueling,
        rvoice_squad_noammo,
        rvoice_squad_horde_killed,
        rvoice_squad_mandown,
        rvoice_squad_lost,
        rvoice_squad_underattack,
        rvoice_squad_vehicle_nofuel,
        rvoice_squad_vehicle_taken_over,
        rvoice_squad_vehicle_destroyed,
        /// <summary>
        /// This is the only member without squad_ in its name, so filtering on the rvoice_squad_
        /// prefix skips it.
        /// </summary>
        rvoice_exchange_ready,
        rvoice_squad_swarm_spotted,
        rvoice_squad_raiders_spotted,
    }
}
