/*
 * A concrete Google/XYZ tile. Offsets and parent lookups return new tiles, and it converts
 * implicitly to its coordinate struct.
 */
using MapOperator.Runtime.Geography.Coordinates;

namespace MapOperator.Runtime.Geography.Tiles
{
    public class GoogleTile : GeoTile<GoogleTile>
    {
        public GoogleTile(int tx, int ty, int zoom) : base(new GoogleGeoTileCoordinate(tx, ty, zoom))
        {
        }

        public GoogleTile(GoogleGeoTileCoordinate coords) : base(coords)
        {
        }

        /// <summary>
        /// Adds to the raw numbers without wrapping or bounds checks. A positive dy moves south
        /// because Google rows grow south.
        /// </summary>
        public override GoogleTile OffsetTile(int dx, int dy) => new GoogleTile(Tx + dx, Ty + dy, Zoom);

        /// <summary>
        /// The tile one zoom level out that contains this one.
        /// </summary>
        public GoogleTile GetParent() => new GoogleTile(Tx >> 1, Ty >> 1, Zoom - 1);

        public static implicit operator GoogleGeoTileCoordinate(GoogleTile tile) => tile.Coords;
    }
}
