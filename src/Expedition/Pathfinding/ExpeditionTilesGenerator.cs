/*
 * Builds a width×height grid of path nodes around a centre tile that sits mapSize/2 up in Tx and
 * mapSize/2 down in Ty from leftBottom, and gives each node its own tile coordinate.
 */
using MapOperator.Runtime.Geography.Coordinates;

namespace Expedition.Pathfinding
{
    public static class ExpeditionTilesGenerator
    {
        public static Grid<ExpeditionTilePathNode> Generate(GoogleGeoTileCoordinate leftBottom, int width, int height,
            int mapSize)
        {
            var center = new GoogleGeoTileCoordinate(leftBottom.Tx + mapSize / 2, leftBottom.Ty - mapSize / 2,
                leftBottom.Zoom);

            return new Grid<ExpeditionTilePathNode>(
                width: width,
                height: height,
                cellSize: ExpeditionGrid.TileResolution,
                originPosition: default,
                createGridObject: (x, y) =>
                    new ExpeditionTilePathNode(x, y, GetCoord(center, width, height, x, y)));
        }

        private static GoogleGeoTileCoordinate GetCoord(GoogleGeoTileCoordinate center, int width, int height, int x,
            int y)
        {
            var tx = center.Tx - width / 2 + x;
            // Y is flipped: row 0 gets center.Ty + height/2, so with height 9, rows 0 to 8 cover
            // center.Ty + 4 down to center.Ty − 4.
            var ty = center.Ty + height / 2 - y;
            // Zoom is fixed at 15 here, whatever zoom leftBottom carries.
            return new GoogleGeoTileCoordinate(tx, ty, 15);
        }
    }
}
