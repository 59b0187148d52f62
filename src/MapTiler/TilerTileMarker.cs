/*
 * Places a marker prefab on a map tile at a geographic coordinate and returns its position as a
 * fraction of the tile size. Mark converts the coordinate to Web Mercator meters and then to tile
 * space at the tile's zoom. It measures east-west and north-south haversine distances from the
 * derived tile point to the coordinate, then scales them by the tile's rect width over the
 * mapper's Unity tile size.
 */
using System;
using MapOperator.Runtime.Geography.Coordinates;
using MapOperator.Runtime.Geography.PositionMappers;
using MapOperator.Runtime.Geography.Tiles;
using MapOperator.Runtime.Geography.Units;
using UnityEngine;
using Object = UnityEngine.Object;
using MapOperator.Runtime.Geography;

namespace MapTiler
{
    public static class TilerTileMarker
    {
        private const double EarthRadius = 6371000;

        public static Vector2 Mark(TilerTile tile, GeoCoordinate coordinate, RectTransform markerPrefab)
        {
            var mapper = WebMercatorMapper.Create(new GoogleTile(tile.Coords));
            var grid = mapper.GetMercatorGrid();
            var meters = MercatorGrid.LatLonToMeters(coordinate);
            var p = grid.MetersToTile(meters, tile.Coords.Zoom);
            float unitySize = mapper.GetUnityTileSize(p);
            // Scale applied to the distances below. A 512-wide rect with a Unity tile size of 256
            // gives 2.
            float coef = tile.rectTransform.sizeDelta.x/unitySize;

            var pos = CalculateDistance(MercatorGrid.MetersToLatLon(MercatorGrid.TmsToMeters(p)), coordinate) * coef;
            // The marker is spawned under the tile so that anchoredPosition is relative to the
            // tile. It is then moved to the tile's parent, and SetParent keeps its world position
            // by default.
            var marker = Object.Instantiate(markerPrefab, tile.rectTransform);
            marker.anchoredPosition = pos;
            marker.SetParent(marker.parent.parent);
            // Divides component by component: a position of (64, 128) on a 256 by 256 tile returns
            // (0.25, 0.5).
            return pos/tile.rectTransform.sizeDelta;
        }

        private static Vector2 CalculateDistance(GeoCoordinate first, GeoCoordinate second)
        {
            var lat1 = (double)first.Latitude;
            var lon1 = (double)first.Longitude;
            var lat2 = (double)second.Latitude;
            var lon2 = (double)second.Longitude;
            // x measures along first's latitude between the two longitudes, and y measures along
            // first's longitude between the two latitudes. Both are unsigned distances in meters.
            double latDif = HaversineDistance(lat1, lon1, lat1, lon2);
            double lonDif = HaversineDistance(lat1, lon1, lat2, lon1);
            return new Vector2((float)latDif, (float)lonDif);
        }

        private static double HaversineDistance(double lat1, double lon1, double lat2, double lon2) => HaversineDistance(new GeoCoordinate(new Longitude( lon1), new Latitude(lat1)),
            new GeoCoordinate(new Longitude(lon2), new Latitude(lat2)));
        private static double HaversineDistance(GeoCoordinate first, GeoCoordinate second)
        {
            double sDLat = Mathf.PI / 180 * (double)(second.Latitude - first.Latitude);
            double sDLon = Mathf.PI / 180 * (double)(second.Longitude - first.Longitude);
            double a = Mathf.Sin((float)(sDLat/2)) * Mathf.Sin((float)(sDLat/2)) + Mathf.Cos((float)(Mathf.PI/180 * (double)first.Latitude)) * Mathf.Cos((float)(Mathf.PI/180*(double)second.Latitude)) * Mathf.Sin((float)(sDLon/2)) * Mathf.Sin((float)(sDLon/2));
            double c = 2 * Mathf.Atan2(Mathf.Sqrt((float)a), Mathf.Sqrt((float)(1 - a)));
            // c is the central angle in radians. One degree of latitude gives about 0.01745, which
            // is about 111,195 meters.
            double d = EarthRadius * c;
            return d;
        }

        private static GeoCoordinate GetLatLonFromTile(GoogleGeoTileCoordinate coordinate)
        {
            double n = Math.PI - 2.0 * Math.PI * coordinate.Ty / Math.Pow(2.0, coordinate.Zoom);
            var lon = coordinate.Tx / Math.Pow(2.0, coordinate.Zoom) * 360.0 - 180.0;
            var lat = (180.0 / Math.PI * Math.Atan(Math.Sinh(n)));
            return new GeoCoordinate(new Longitude( lon),  new Latitude(lat));
        }
    }
}
