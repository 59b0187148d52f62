/*
 * Style of a path line for normal, work or attack movement.
 */
namespace Gameplay.Units.Movements.Paths
{
    public enum LineType
    {
        Normal,
        Work,
        Attack,
    }
}
