/*
 * Kinds of custom building: factory, wind turbine or greenhouse.
 */
namespace Gameplay.Rebuilding.CustomBuildings
{
    public enum CustomBuildingType
    {
        Factory,
        WindTurbine,
        Greenhouse
    }
}
