/*
 * Kind of location a target points to, with None as the default.
 */
namespace Gameplay.Units.Enemy.TargetAppetite
{
    public enum LocationTargetType
    {
        None,
        AdaptedBuilding,
        Squad,
        Marker
    }
}
