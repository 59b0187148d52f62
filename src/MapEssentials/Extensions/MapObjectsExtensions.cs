/*
 * Extension helpers for map objects. They cover tile-coordinate distance and conversion to
 * Mercator meters, building volume figures, and removing a building and its parts from map data
 * through signals. They also compute a Unity tile's world rectangle and those of its edges that
 * lie on the grid border.
 */
using System.Collections.Generic;
using MapOperator.Runtime.Data.ConvertedData;
using MapOperator.Runtime.Data.ConvertedData.Interfaces;
using MapOperator.Runtime.Geography;
using MapOperator.Runtime.Geography.Coordinates;
using MapOperator.Runtime.Geography.Tiles;
using MapOperator.Runtime.MapObjects;
using MapOperator.Runtime.Utils.Geometry;
using UnityEngine;
using Zenject;

namespace MapEssentials.Extensions
{
    public static class MapObjectsExtensions
    {
        public static int Distance(this GoogleGeoTileCoordinate c, GoogleGeoTileCoordinate other)
        {
            // Manhattan distance in tiles: (3,5) and (1,9) give 2 + 4 = 6.
            return Mathf.Abs(c.Tx - other.Tx) + Mathf.Abs(c.Ty - other.Ty);
        }

        public static GeoMetersCoordinates ToGeoMetersCoordinates(this GoogleGeoTileCoordinate c)
        {
            // Converts the Google tile index to the TMS scheme first, then takes its position in
            // Mercator meters.
            return MercatorGrid.TmsToMeters(MercatorGrid.ConvertToTileMapSystemCoordinate(c));
        }

        public static void RemoveFromMapData(this Building building, SignalBus signalBus)
        {
            signalBus.Fire(new RemoveOsmObjectSignal(building.ID, OsmObjectsTypes.OsmBuilding));
            // The building's own removal signal fires first, then each part is asked to remove
            // itself with the same signal bus.
            for (int i = 0; i < building.BuildingsParts.Count; i++)
            {
                building.BuildingsParts[i].RemoveFromMapData(signalBus);
            }
        }

        public static float GetVolume(this Building building)
        {
            // Only the surface goes through MeterToWorldUnits; the height is multiplied in as
            // stored.
            return building.Height * Map.MetricUnits.MeterToWorldUnits(building.Data.Surface);
        }

        public static float GetVolume(this BuildingData buildingData)
        {
            return buildingData.Height * Map.MetricUnits.MeterToWorldUnits(buildingData.Surface);
        }

        public static float GetVolumePerHundredMeter(this Building building, float volume)
        {
            // The building argument is not read; the result is just the given volume times 0.01.
            return volume * 0.01f;
        }

        public static float GetVolumePerHundredMeter(this BuildingData building)
        {
            return building.GetVolume() * 0.01f;
        }

        public static Rect GetRect(this UnityTile unityTile, float tileSize)
        {
            // Tile (2,3) with size 10 gives a rectangle from (20,30) that is 10 by 10.
            return new Rect(new Vector2(unityTile.Tx * tileSize, unityTile.Ty * tileSize),
                new Vector2(tileSize, tileSize));
        }
        
        /// <summary>
        /// Fills result with the rectangle edges that lie on the outer border of the grid. A corner
        /// tile yields two edges, an inner tile none, and a one-tile grid all four.
        /// </summary>
        public static void GetEdgesWithoutNeighbour(this UnityTile unityTile, TileGrid tileGrid, float tileSize, List<Segment2> result)
        {
            // The list is reused by the caller, so earlier edges are dropped before new ones are
            // added.
            result.Clear();

            var rect = unityTile.GetRect(tileSize);
            // Corners run top-left, top-right, bottom-right, bottom-left; each edge below goes
            // from lower to higher coordinate.
            var p0 = new Vector2(rect.xMin, rect.yMax);
            var p1 = new Vector2(rect.xMax, rect.yMax);
            var p2 = new Vector2(rect.xMax, rect.yMin);
            var p3 = new Vector2(rect.xMin, rect.yMin);

            if (tileGrid.HeightWithBorder - 1 == unityTile.Ty)
            {
                result.Add(new Segment2(p0, p1));
            }

            if (unityTile.Ty == 0)
            {
                result.Add(new Segment2(p3, p2));
            }

            if (tileGrid.WidthWithBorder - 1 == unityTile.Tx)
            {
                result.Add(new Segment2(p2, p1));
            }

            if (unityTile.Tx == 0)
            {
                result.Add(new Segment2(p3, p0));
            }
        }
    }
}
