/*
 * Result of a path request: pending, failed or success.
 */
namespace Gameplay.Units.Movements
{
    public enum PathState
    {
        Pending,
        Failed,
        Success
    }
}
