/*
 * Citizen categories used by WorkersLabel: unemployed, squad member, prof_ professions, and totals
 * for citizens, children, elderly and homeless.
 */
namespace ScriptableObjectScripts.UI
{
    public enum Employment
    {
        Unemployed,
        SquadMember,
        prof_builder,
        prof_scavenger,
        prof_farmer,
        prof_food,
        prof_guard,
        prof_factory,
        prof_scientist,
        prof_nurse,
        TotalCitizens,
        Children,
        Elderly,
        Homeless
    }
}
