/*
 * Relation of a unit: own, hostile or neutral, numbered 0 to 2.
 */
namespace Gameplay.Units
{
    public enum Affiliation
    {
        Own = 0,
        Hostile = 1,
        Neutral = 2
    }
}
