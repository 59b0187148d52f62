/*
 * Maps mercator meters to world positions by subtracting the origin tile's south-west corner and
 * multiplying by one scale factor, and maps back by dividing. The factor comes from the latitude
 * of the origin tile's centre and is fixed at construction. Distances are true near that tile and
 * drift farther north or south. Instances come from Create.
 */
using System;
using MapOperator.Runtime.Geography.Coordinates;
using MapOperator.Runtime.Geography.Tiles;
using MapOperator.Runtime.Utils.Metrics;
using UnityEngine;

namespace MapOperator.Runtime.Geography.PositionMappers
{
    /// <summary>
    /// Places the south-west corner of the origin tile at the world origin. Mercator meters are
    /// scaled by the cosine of the origin latitude so that one world unit is MeterPerUnit real
    /// meters around the map.
    /// </summary>
    public class WebMercatorMapper : IPositionMapper
    {
        private readonly MercatorGrid _grid;
        private readonly GeoMetersCoordinates _origin;
        /// <summary>
        /// Mercator stretches lengths by 1/cos(latitude), and the cosine undoes that. At 60° with
        /// meterPerUnit 2 the factor is 0.5 / 2 = 0.25.
        /// </summary>
        private readonly double _unitsPerMercatorMeter;

        public MetricUnits MetricUnits { get; }
        public GoogleTile OriginTile { get; }

        private WebMercatorMapper(GoogleTile originTile, float meterPerUnit)
        {
            // A zero or negative scale falls back to one meter per unit, which keeps the factor
            // finite and positive.
            if (meterPerUnit <= 0f)
            {
                meterPerUnit = 1f;
            }

            OriginTile = originTile;
            _grid = new MercatorGrid();
            _origin = originTile.GetMinMeters();
            double latitude = MercatorGrid.MetersToLatLon(MercatorGrid.TmsToCenterMeters(originTile.GetTsmCoordinate())).Latitude.Lat;
            _unitsPerMercatorMeter = Math.Cos(latitude * Math.PI / 180.0) / meterPerUnit;
            MetricUnits = new MetricUnits(meterPerUnit);
        }

        public static WebMercatorMapper Create(GoogleTile originTile, float meterPerUnit = 1f)
        {
            return new WebMercatorMapper(originTile, meterPerUnit);
        }

        public Vector3 ToUnitySpace(GeoMetersCoordinates meters)
        {
            // Mercator Y, which grows north, becomes world z. World y is always 0.
            return new Vector3((float)((meters.X - _origin.X) * _unitsPerMercatorMeter), 0f, (float)((meters.Y - _origin.Y) * _unitsPerMercatorMeter));
        }

        public GeoMetersCoordinates ToGeoMeterCoordinate(Vector3 position)
        {
            // Inverse of ToUnitySpace. The world y of the position is ignored.
            return new GeoMetersCoordinates(_origin.X + position.x / _unitsPerMercatorMeter, _origin.Y + position.z / _unitsPerMercatorMeter);
        }

        public float GetUnityTileSize(TmsGeoTileCoordinate tile)
        {
            // Depends only on the zoom: a zoom 15 tile is about 1222.99 mercator meters, or about
            // 611.5 units at 60° with one meter per unit.
            return (float)(MercatorGrid.TileSizeInMeters(tile.Zoom) * _unitsPerMercatorMeter);
        }

        public MercatorGrid GetMercatorGrid() => _grid;
    }
}
