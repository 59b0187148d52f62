/*
 * Osm object categories: building, area, road, way and point.
 */
namespace MapEssentials
{
    public enum OsmObjectsTypes
    {
        OsmBuilding,
        OsmArea,
        OsmRoad,
        OsmWay,
        OsmPoint
    }
}
