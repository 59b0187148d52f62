/*
 * Static state and conversions for the expedition tile grid. Setup must run first: it stores the
 * loaded map, its size, the tile pixel resolution and the camera height cap, derives the world
 * size of one tile from the map bounds and computes the centre tile. The other methods convert
 * between world positions on the x and z axes, grid pixel positions and tile coordinates at zoom
 * 15. They also map camera height to zoom and sort tiles into the central zone or the ring up to
 * four tiles from the centre.
 */
using MapOperator.Runtime.Geography.Coordinates;
using MapOperator.Runtime.Utils.Extensions;
using MapEssentials;
using UnityEngine;

namespace Expedition
{
    public static class ExpeditionGrid
    {
        public static int MapSize { get; private set; } = 3;
        public static int TileResolution { get; private set; } = 512;

        public static float MaxCameraY;
        public const int Zoom = 15;
        public static float TileWorldSize = 950;

        
        public static Map LoadedMap = null;
        public static GoogleGeoTileCoordinate CenterTile;

        public const int LoadedMapSize = 9;
        public const int VisibleMapSize = 11;

        public static GoogleGeoTileCoordinate LeftBottomTile => Map.Coordinate;



        public static void Setup(int tileResolution, Map map, float maxCameraY)
        {
            TileResolution = tileResolution;
            MaxCameraY = maxCameraY;

            LoadedMap = map;
            MapSize = map.Size.x;

            // The bound's x offset is counted on both sides: a bound width of 2700 with x 75 on a
            // 3-tile map gives (2700 + 150) / 3 = 950.
            TileWorldSize = (Map.Bound.width + Map.Bound.x * 2) / map.Size.x;
            
            // Integer halves of the map size offset the origin tile: a 3×3 map whose origin tile
            // is (100, 200) gets centre (101, 199).
            CenterTile = new GoogleGeoTileCoordinate(Map.Coordinate.Tx + map.Size.x / 2,Map.Coordinate.Ty - map.Size.y / 2, Map.Coordinate.Zoom);
        }

        /// <summary>
        /// Returns the position as a fraction of the whole map's world width; with 950-unit tiles
        /// on a 3-tile map, x 1425 gives 0.5.
        /// </summary>
        public static Vector2 GetRangeByGlobalPos(Vector3 localPos)
        {
            var x = localPos.x / (TileWorldSize * MapSize);
            var y = localPos.z / (TileWorldSize * MapSize);
            return new (x,y);
        }

        public static Vector2 WorldPositionToGridPosition(Vector3 worldPos)
        {
            float x = worldPos.x / (TileWorldSize * MapSize);
            float y = worldPos.z / (TileWorldSize * MapSize);

            // Grid x is the fraction times the total pixel width; grid y counts from the top and
            // is negative: with 512-pixel tiles on 3 tiles (1536 total), world z 950 gives -(1536
            // - 512) = -1024.
            return new Vector2(TileResolution * MapSize * x, -(TileResolution * MapSize - TileResolution * MapSize * y));
        }
        
        public static float WorldToGrid(float value)
        {
            // MapSize cancels out, so this is value × TileResolution / TileWorldSize: 950 world
            // units give 512 pixels.
            return TileResolution * MapSize * (value / (TileWorldSize * MapSize));
        }

        public static Vector3 GridPositionToWorldPosition(Vector2 gridPos)
        {
            float x = gridPos.x / (TileResolution * MapSize);
            float y = gridPos.y / (TileResolution * MapSize);

            // z is shifted up by one tile's world size: grid (768, 0) on a 1536-pixel map gives
            // world x 1425 and z 950.
            return new Vector3(TileWorldSize * MapSize * x, 0, TileWorldSize * MapSize * y + TileWorldSize);
        }

        public static GoogleGeoTileCoordinate RandomEdgeCoordinate()
        {
            int range = 4;
            
            int px, py;

            // Picks a horizontal or vertical edge with even odds, then a random spot along it; the
            // int Random.Range excludes its max, so that spot runs from centre - 4 to centre + 3.
            if (Random.value > 0.5f)
            {
                py = Random.value > 0.5f ? CenterTile.Ty - range : CenterTile.Ty + range;
                px = Random.Range(CenterTile.Tx - range, CenterTile.Tx + range);
            }
            else
            {
                py = Random.Range(CenterTile.Ty - range, CenterTile.Ty + range);
                px = Random.value > 0.5f ? CenterTile.Tx - range : CenterTile.Tx + range;
            }

            return new GoogleGeoTileCoordinate(px, py, CenterTile.Zoom);
        }

        public static float ZoomToCameraY(float zoom)
        {
            // Zoom 0 gives MaxCameraY, and each step of zoom doubles the height.
            return MaxCameraY * Mathf.Pow(2, zoom);
        }

        public static float CameraYToZoom(float cameraY)
        {
            // A camera height equal to MaxCameraY gives zoom 15, and doubling the height adds one.
            return Zoom + Mathf.Log(cameraY / MaxCameraY, 2);
        }
        
        public static GoogleGeoTileCoordinate WorldPosToTileCoordinate(Vector3 worldPos)
        {
            var point = WorldPositionToGridPosition(worldPos);
            
            int tx = (int)(point.x / TileResolution);
            // The int cast truncates toward zero, so negative values are moved down one to floor
            // them: -0.5 tiles becomes 0, then -1.
            if (point.x < 0) tx--;
            
            int ty = (int)(point.y / TileResolution);
            // With 512-pixel tiles on a 3-tile map, world z 1200 gives grid y about -889, so ty is
            // -1 and the resulting Ty is one less than the origin tile's.
            if (point.y > 0) ty++;

            return new GoogleGeoTileCoordinate(Map.Coordinate.Tx + tx, Map.Coordinate.Ty - ty - (LoadedMap.Size.y - 1), Zoom);
        }
        
        public static Vector3 TileCoordToWorldPosition(GoogleGeoTileCoordinate coordinate, bool center = false)
        {
            // Makes the coordinate relative to the origin tile; z is negated, so a Ty one below
            // the origin's lands at z 950 with 950-unit tiles.
            var tile = new GoogleGeoTileCoordinate(coordinate.Tx - Map.Coordinate.Tx, coordinate.Ty - Map.Coordinate.Ty, Zoom);
            var position = new Vector3(tile.Tx * TileWorldSize, 0, -tile.Ty * TileWorldSize);
            
            if (center)
            {
                // Moves from the tile's corner to its middle on both x and z.
                Vector3 offset = new Vector3(TileWorldSize / 2, 0, TileWorldSize / 2);
                return position + offset;
            }
            
            return position;
        }

        /// <summary>
        /// Any position outside the map bound in the XZ plane counts as on an expedition.
        /// </summary>
        public static bool IsOnExpedition(Vector3 position) => !Map.Bound.Contains(position.ToVector2XZ());

        public static bool IsInZone(GoogleGeoTileCoordinate coord)
        {
            if (coord.Zoom != Zoom) return false;

            // The zone radius is (MapSize - 1) / 2 on each axis, so a MapSize of 3 gives the 3×3
            // block around the centre tile.
            return Mathf.Abs(CenterTile.Tx - coord.Tx) <= (MapSize - 1) / 2 &&
                   Mathf.Abs(CenterTile.Ty - coord.Ty) <= (MapSize - 1) / 2;
        }

        public static bool IsInExpeditionRange(GoogleGeoTileCoordinate coord)
        {
            
            if (coord.Zoom != Zoom) return false;
            // Uses the same range as RandomEdgeCoordinate; on a 3-tile map the ring is the 9×9
            // block minus the 3×3 zone, 72 tiles.
            int range = 4;
            return Mathf.Abs(CenterTile.Tx - coord.Tx) <= range &&
                   Mathf.Abs(CenterTile.Ty - coord.Ty) <= range && !IsInZone(coord);
        }
    }
}
