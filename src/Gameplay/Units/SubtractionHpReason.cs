/*
 * Cause of hit point loss, from enemies and vehicles to starvation, blockade or sun.
 */
namespace Gameplay.Units
{
    public enum SubtractionHpReason
    {
        None,
        Enemy,
        Vehicle,
        Starvation,
        Blockade,
        Sun,
    }
}
