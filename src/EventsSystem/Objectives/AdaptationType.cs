/*
 * Adaptation kinds an objective can accept: partial, full, or both.
 */
namespace EventsSystem.Objectives
{
    public enum AdaptationType
    {
        FullAndPartial,
        Partial,
        Full,
    }
}
