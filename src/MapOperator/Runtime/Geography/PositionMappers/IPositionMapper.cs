using MapOperator.Runtime.Geography.Coordinates;
using MapOperator.Runtime.Utils.Metrics;
using UnityEngine;

namespace MapOperator.Runtime.Geography.PositionMappers
{
    /// <summary>
    /// Maps mercator meters to world positions (x east, z north, y up) and back.
    /// </summary>
    public interface IPositionMapper
    {
        MetricUnits MetricUnits { get; }

        Vector3 ToUnitySpace(GeoMetersCoordinates meters);

        GeoMetersCoordinates ToGeoMeterCoordinate(Vector3 position);

        float GetUnityTileSize(TmsGeoTileCoordinate tile);

        MercatorGrid GetMercatorGrid();
    }
}
