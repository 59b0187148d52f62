/*
 * Research progress states, locked being zero, through completed, plus unavailable.
 */
namespace Gameplay.Research
{
    public enum ResearchStates
    {
        locked,
        unlocked,
        being_researched,
        completed,
        unavailable
    }
}
