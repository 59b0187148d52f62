/*
 * Keeps the tiles of one zoom layer keyed by coordinate and maps between tile coordinates and
 * layer positions. Both mappings start from the first tile's coordinate and position plus an
 * accumulated pan offset, all multiplied by the layer scale. Because of this, every pan must go
 * through Move so that the tile objects and the math stay in step. GetTilesCoords uses the mapping
 * to list the tiles a view needs.
 */
using System.Collections.Generic;
using MapOperator.Runtime.Geography.Coordinates;
using UnityEngine;

namespace MapOperator.Runtime.TileSelector.Grid
{
    /// <summary>
    /// The tiles of one zoom layer of the tile selector and their screen placement. Screen y grows
    /// up while tile Ty grows down; the first tile sits at the first tile position.
    /// </summary>
    public class TileGrid
    {
        private readonly Dictionary<GoogleGeoTileCoordinate, BasicTilerTile> _tiles = new Dictionary<GoogleGeoTileCoordinate, BasicTilerTile>();
        private readonly Vector2 _tileSize;
        private readonly int _firstTileTx;
        private readonly int _firstTileTy;
        private readonly Vector2 _firstTilePosition;
        private Vector2 _moveOffset;

        public int Zoom { get; }
        public bool IsVisible { get; private set; }

        public TileGrid(float tileGraphicWidth, float tileGraphicHeight, Vector2 firstTilePosition, int firstTileTx, int firstTileTy, int zoom)
        {
            _tileSize = new Vector2(tileGraphicWidth, tileGraphicHeight);
            _firstTilePosition = firstTilePosition;
            _firstTileTx = firstTileTx;
            _firstTileTy = firstTileTy;
            Zoom = zoom;
        }

        public void ChangeVisibility(bool visible) => IsVisible = visible;

        /// <summary>
        /// A tile with the same coordinate replaces the stored one, and the replaced tile is not
        /// destroyed.
        /// </summary>
        public void AddTile(BasicTilerTile tile) => _tiles[tile.Coords] = tile;

        public void RemoveTile(BasicTilerTile tile)
        {
            // The entry is removed only if it still holds this very tile, so removing a tile that
            // was already replaced leaves its successor in place.
            if (_tiles.TryGetValue(tile.Coords, out var stored) && stored == tile)
            {
                _tiles.Remove(tile.Coords);
            }
        }

        public List<BasicTilerTile> GetTiles() => new List<BasicTilerTile>(_tiles.Values);

        public bool Contains(GoogleGeoTileCoordinate coordinate) => _tiles.ContainsKey(coordinate);

        public BasicTilerTile GetTile(GoogleGeoTileCoordinate coordinate) => GetTileByCoordinates(coordinate);

        public BasicTilerTile GetTileByCoordinates(GoogleGeoTileCoordinate coordinate)
        {
            return _tiles.TryGetValue(coordinate, out var tile) ? tile : null;
        }

        public BasicTilerTile GetTileByCoordinates(int tx, int ty) => GetTileByCoordinates(new GoogleGeoTileCoordinate(tx, ty, Zoom));

        /// <summary>
        /// The tile under a point of the layer at the given layer scale.
        /// </summary>
        public Vector2Int GetTileCoordinates(float x, float y, float scale)
        {
            float width = _tileSize.x * scale;
            float height = _tileSize.y * scale;
            // Worked example: with tile size 256, scale 1, first tile Tx 10 at x 0 and offset 0, x
            // 300 gives floor(300/256) = 1, so Tx 11; x -1 gives -1, so Tx 9. Y is measured
            // downward from the first tile's top.
            int tileX = Mathf.FloorToInt((x - (_firstTilePosition.x + _moveOffset.x) * scale) / width);
            int tileY = Mathf.FloorToInt(((_firstTilePosition.y + _moveOffset.y) * scale - y) / height);
            return new Vector2Int(_firstTileTx + tileX, _firstTileTy + tileY);
        }

        /// <summary>
        /// Top-left corner of the tile in layer space.
        /// </summary>
        public Vector2 GetTileWorldPosition(int tx, int ty, float scale = 1f)
        {
            float x = (tx - _firstTileTx) * _tileSize.x * scale;
            float y = (ty - _firstTileTy) * _tileSize.y * scale;
            // This is the inverse of GetTileCoordinates. Y is negated because Ty grows downward,
            // so a tile one row below the first tile sits one tile height lower.
            return new Vector2(x + (_firstTilePosition.x + _moveOffset.x) * scale, -y + (_firstTilePosition.y + _moveOffset.y) * scale);
        }

        public Vector2Int GetCenterScreenTileCoordinate() => GetTileCoordinates(0f, 0f, 1f);

        public void Move(Vector2 moveVector)
        {
            // The offset is stored so that the coordinate math follows the pan; ResetMove later
            // moves every tile back by this sum.
            _moveOffset += moveVector;
            foreach (var tile in _tiles.Values)
            {
                tile.Move(moveVector);
            }
        }

        public void ResetMove()
        {
            foreach (var tile in _tiles.Values)
            {
                tile.Move(-_moveOffset);
            }

            _moveOffset = Vector2.zero;
        }

        public Vector2 GetMoveOffset() => _moveOffset;

        /// <summary>
        /// Coordinates of the tiles covering a screen rect centred on the layer origin, plus the
        /// padding ring.
        /// </summary>
        public List<GoogleGeoTileCoordinate> GetTilesCoords(Rect rect, int padding, float scale)
        {
            var result = new List<GoogleGeoTileCoordinate>();
            // A scale near zero would make the tile counts blow up, so an empty list is returned
            // instead.
            if (scale < 0.01f)
            {
                return result;
            }

            // The two extra tiles cover partial tiles at both edges. For example, an 800-wide rect
            // with 256 tiles at scale 1 gives 3 + 2 = 5 columns, spanning the center ±2.
            int widthTiles = (int)(rect.width / (_tileSize.x * scale)) + 2;
            int heightTiles = (int)(rect.height / (_tileSize.y * scale)) + 2;
            var center = GetTileCoordinates(0f, 0f, scale);
            // Zoom z has 2^z tiles per side, so valid indices run from 0 to max. Coordinates
            // outside that range are dropped rather than wrapped.
            int max = (1 << Zoom) - 1;
            for (int x = center.x - widthTiles / 2 - padding; x <= center.x + widthTiles / 2 + padding; x++)
            {
                for (int y = center.y - heightTiles / 2 - padding; y <= center.y + heightTiles / 2 + padding; y++)
                {
                    if (x >= 0 && y >= 0 && x <= max && y <= max)
                    {
                        result.Add(new GoogleGeoTileCoordinate(x, y, Zoom));
                    }
                }
            }

            return result;
        }
    }
}
