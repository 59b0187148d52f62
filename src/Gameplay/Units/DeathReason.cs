/*
 * Lists the causes a unit's death can be attributed to.
 */
namespace Gameplay.Units
{
    public enum DeathReason
    {
        None = 0,
        Enemy = 1,
        Vehicle = 2,
        Starvation = 3,
        Blockade = 4,
    }
}
