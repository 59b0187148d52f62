/*
 * Converts between latitude/longitude, spherical mercator meters and tile numbers. Degrees become
 * meters through LatLonToMeters. Meters become TMS tiles by cutting the world width,
 * 2·OriginShift, into 2^zoom cells. Google and TMS rows differ only by flipping Ty. Tile lookup
 * and Resolution need an instance, and only Resolution reads TileSize.
 */
using System;
using MapOperator.Runtime.Geography.Coordinates;
using MapOperator.Runtime.Geography.Units;

namespace MapOperator.Runtime.Geography
{
    /// <summary>
    /// Spherical web-mercator (EPSG:3857) conversions between degrees, meters and tile numbers.
    /// </summary>
    public class MercatorGrid
    {
        public const double EarthRadius = 6378137.0;
        /// <summary>
        /// Half the world width in meters, π · 6378137 ≈ 20037508.34, so x and y span ±OriginShift.
        /// </summary>
        public const double OriginShift = Math.PI * EarthRadius;
        /// <summary>
        /// The latitude whose y equals OriginShift, which makes the projected world square.
        /// </summary>
        public const double MaxLatitude = 85.05112878;

        /// <summary>
        /// Tile size in pixels, used only by the resolution helpers.
        /// </summary>
        public int TileSize { get; }

        /// <summary>
        /// The default of 256 matters only for Resolution: at zoom 0 it gives 2·20037508.34 / 256 ≈
        /// 156543 meters per pixel.
        /// </summary>
        public MercatorGrid(int tileSize = 256)
        {
            TileSize = tileSize;
        }

        public static GeoMetersCoordinates LatLonToMeters(GeoCoordinate coordinate)
        {
            // Latitude is clamped because tan reaches π/2 at the north pole and the log of 0 at
            // the south pole, both infinite. Longitude is not clamped.
            double lat = Math.Clamp(coordinate.Latitude.Lat, -MaxLatitude, MaxLatitude);
            // Linear in longitude: 180° maps to OriginShift, so 90° gives about 10018754 m.
            double x = coordinate.Longitude.Lon * OriginShift / 180.0;
            double y = Math.Log(Math.Tan((90.0 + lat) * Math.PI / 360.0)) * EarthRadius;
            return new GeoMetersCoordinates(x, y);
        }

        public static GeoCoordinate MetersToLatLon(GeoMetersCoordinates meters)
        {
            double lon = meters.X / OriginShift * 180.0;
            // Inverts the y formula: y = 0 gives 0°, and y = OriginShift gives about 85.0511°.
            double lat = 180.0 / Math.PI * (2.0 * Math.Atan(Math.Exp(meters.Y / EarthRadius)) - Math.PI / 2.0);
            return new GeoCoordinate(new Longitude(lon), new Latitude(lat));
        }

        /// <summary>
        /// Width of one tile at the zoom, in mercator meters.
        /// </summary>
        public static double TileSizeInMeters(int zoom) => 2.0 * OriginShift / Math.Pow(2, zoom);

        /// <summary>
        /// South-west corner of the tile, in mercator meters.
        /// </summary>
        public static GeoMetersCoordinates TmsToMeters(TmsGeoTileCoordinate tile)
        {
            double size = TileSizeInMeters(tile.Zoom);
            // At zoom 1 a tile is OriginShift wide, so tile (1, 1) starts at (0, 0), the centre of
            // the world.
            return new GeoMetersCoordinates(tile.Tx * size - OriginShift, tile.Ty * size - OriginShift);
        }

        public static GeoMetersCoordinates TmsToCenterMeters(TmsGeoTileCoordinate tile)
        {
            double size = TileSizeInMeters(tile.Zoom);
            // Adds half a tile in each axis to the corner that TmsToMeters gives.
            return new GeoMetersCoordinates((tile.Tx + 0.5) * size - OriginShift, (tile.Ty + 0.5) * size - OriginShift);
        }

        public static TmsGeoTileCoordinate ConvertToTileMapSystemCoordinate(GoogleGeoTileCoordinate tile)
        {
            // Flips the row within 2^zoom rows, so at zoom 2 Google row 0 becomes TMS row 3. The
            // flip is its own inverse, so both directions use the same formula.
            return new TmsGeoTileCoordinate(tile.Tx, (1 << tile.Zoom) - 1 - tile.Ty, tile.Zoom);
        }

        public static GoogleGeoTileCoordinate ConvertToGoogleTileCoordinate(TmsGeoTileCoordinate tile)
        {
            return new GoogleGeoTileCoordinate(tile.Tx, (1 << tile.Zoom) - 1 - tile.Ty, tile.Zoom);
        }

        public TmsGeoTileCoordinate MetersToTile(GeoMetersCoordinates meters, int zoom)
        {
            double size = TileSizeInMeters(zoom);
            int max = (1 << zoom) - 1;
            // Shifts x so the west edge is 0, divides by the tile width and floors. The clamp
            // keeps x = OriginShift, which would give index 2^zoom, in the last column.
            int tx = Math.Clamp((int)Math.Floor((meters.X + OriginShift) / size), 0, max);
            int ty = Math.Clamp((int)Math.Floor((meters.Y + OriginShift) / size), 0, max);
            return new TmsGeoTileCoordinate(tx, ty, zoom);
        }

        /// <summary>
        /// Goes through the clamped latitude, so points near the poles land in the edge rows.
        /// </summary>
        public TmsGeoTileCoordinate LatLonToTile(GeoCoordinate coordinate, int zoom) => MetersToTile(LatLonToMeters(coordinate), zoom);

        /// <summary>
        /// Meters per pixel at the zoom for this grid's tile size.
        /// </summary>
        public double Resolution(int zoom) => TileSizeInMeters(zoom) / TileSize;

        /// <summary>
        /// Great-circle distance in meters (haversine).
        /// </summary>
        public static double Distance(GeoCoordinate a, GeoCoordinate b)
        {
            // Uses the mean earth radius, not the equatorial EarthRadius used by the projection.
            const double radius = 6371000.0;
            double dLat = (b.Latitude.Lat - a.Latitude.Lat) * Math.PI / 180.0;
            double dLon = (b.Longitude.Lon - a.Longitude.Lon) * Math.PI / 180.0;
            double h = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(a.Latitude.Lat * Math.PI / 180.0) * Math.Cos(b.Latitude.Lat * Math.PI / 180.0) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            // For equal points h is 0, which gives a distance of 0.
            return 2 * radius * Math.Atan2(Math.Sqrt(h), Math.Sqrt(1 - h));
        }
    }
}
