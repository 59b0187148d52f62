/*
 * Classifies expedition tiles as zone, out of range, unavailable or available.
 */
namespace Expedition.Pathfinding
{
    public enum ExpeditionTileType
    {
        Zone,
        OutOfRange,
        Unavailable,
        Available
    }
}
