/*
 * Identifiers for worker and building radio voice lines, all prefixed rvoice_.
 */
namespace ScriptableObjectScripts.Radio
{
    public enum WorkersRadioMessages
    {
        /// <summary>
        /// Values follow declaration order, so inserting a member renumbers every one after it.
        /// </summary>
        rvoice_areawork_done,
        rvoice_building_adapted,
        rvoice_building_attacked,
        rvoice_building_built,
        rvoice_building_lost,
        rvoice_research_complete,
        rvoice_worker_nofood_warning,
        rvoice_worker_nofood_dead,
        rvoice_worker_scavenging_infected,
        rvoice_resources_out,
        rvoice_worker_missing_path,
        rvoice_worker_under_attack,
        rvoice_hq_down,
        rvoice_worker_warehouse_full,
        rvoice_foundations_built
    }
}
