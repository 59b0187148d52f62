/*
 * Horizontal or vertical style of adaptation, stored explicitly as 0 and 1.
 */
namespace Gameplay.Buildings
{
    public enum AdaptationStyle
    {
        Horizontal = 0,
        Vertical = 1
    }
}
