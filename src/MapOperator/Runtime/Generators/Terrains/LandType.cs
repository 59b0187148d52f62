/*
 * The kinds of ground cover that LandTypeGridGenerator reports for a point.
 */
namespace MapOperator.Runtime.Generators.Terrains
{
    public enum LandType
    {
        Ground,
        Road,
        Building,
        Water
    }
}
