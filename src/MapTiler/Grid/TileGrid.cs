/*
 * Converts between tile indices and UI positions for a grid of map tiles laid out from a first
 * tile at a known position. Tiles are held in a dictionary keyed by their Tx and Ty. Move shifts
 * every held tile and adds to a shared offset that the conversions subtract or add back, and
 * ResetMove undoes it. Tx grows with x, while Ty decreases as y increases. GetTilesCoords lists
 * the indices needed to cover a viewport at a given scale.
 */
using System.Collections.Generic;
using System.Linq;
using MapOperator.Runtime.Sdk;
using Sirenix.Utilities;
using UnityEngine;

namespace MapTiler.Grid
{
    public class TileGrid
    {
        private readonly Dictionary<Vector2, TilerTile> _tiles = new Dictionary<Vector2, TilerTile>();
        private readonly Vector2 _tileSize;
        private readonly int _firstTileTx;
        private readonly int _firstTileTy;
        private readonly Vector2 _firstTilePosition;

        private Vector2 _moveOffset;

        public bool IsVisible = false;

        public TileGrid(float tileGraphicWidth, float tileGraphicHeight, Vector2 firstTilePosition, int firstTileTx,
            int firstTileTy)
        {
            _tileSize = new Vector2(tileGraphicWidth, tileGraphicHeight);
            _firstTileTx = firstTileTx;
            _firstTileTy = firstTileTy;
            _firstTilePosition = firstTilePosition;
        }


        public void AddTile(TilerTile tile)
        {
            var pos = new Vector2(tile.Tx, tile.Ty);
            // Dictionary.Add throws when a tile with the same Tx and Ty is already held;
            // RemoveTile ignores keys that are absent.
            _tiles.Add(pos, tile);
        }

        public void RemoveTile(TilerTile tile)
        {
            var pos = new Vector2(tile.Tx, tile.Ty);
            _tiles.Remove(pos);
        }

        public List<TilerTile> GetTiles()
        {
            // Returns a new list, so callers can add or remove tiles while iterating it.
            return _tiles.Values.ToList();
        }


        public TilerTile GetTileByCoordinates(int coordinateX, int coordinateY)
        {
            return _tiles.ContainsKey(new Vector2(coordinateX, coordinateY))
                ? _tiles[new Vector2(coordinateX, coordinateY)]
                : null;
        }

        /// <summary>
        /// Returns Tile Instance based on given coords
        /// </summary>
        public TilerTile GetTileByPosition(float worldPosX, float worldPosY)
        {
            var coords = GetTileCoordinates(worldPosX, worldPosY);
            return GetTileByCoordinates(coords.x, coords.y);
        }

        /// <summary>
        /// Returns Tile coordinates based on given coords
        /// </summary>
        public Vector2Int GetTileCoordinates(float worldPosX, float worldPosY)
        {
            // A zero position on an axis is replaced so that its sum with the first tile position
            // is zero, giving tile index zero before the move offset.
            if (worldPosX == 0)
            {
                worldPosX = -_firstTilePosition.x;
            }

            if (worldPosY == 0)
            {
                worldPosY = -_firstTilePosition.y;
            }

            var firstX = _firstTilePosition.x;
            var firstY = _firstTilePosition.y;
            // The int cast truncates toward zero. Example: tile size 256, zero first position and
            // offset, firstTx 100, firstTy 200, point (300, 600): 300/256 gives 1, so Tx 101;
            // 600/256 gives 2, so Ty 200 - 2 = 198.
            var tileX = (int)((worldPosX + firstX - _moveOffset.x) / _tileSize.x);
            var tileY = (int)((worldPosY + firstY - _moveOffset.y) / _tileSize.y);
            return new Vector2Int(tileX + _firstTileTx,
                -tileY + _firstTileTy);
        }

        public Vector2Int GetTileCoordinates(float x, float y, float scale)
        {
            // Shifting by half a scaled tile and rounding picks the nearest tile: with size 256,
            // scale 1 and zero first position and offset, the point (128, -128) becomes (0, 0) and
            // maps to (firstTx, firstTy).
            x -= _tileSize.x * scale / 2;
            y += _tileSize.y * scale / 2;

            var tileX = Mathf.RoundToInt((x + _firstTilePosition.x - _moveOffset.x * scale) / (_tileSize.x * scale));
            var tileY = Mathf.RoundToInt((y + _firstTilePosition.y - _moveOffset.y * scale) / (_tileSize.y * scale));
            return new Vector2Int(tileX + _firstTileTx,
                -tileY + _firstTileTy);
        }

        /// <summary>
        /// Returns Tile position based on given coords
        /// </summary>
        public Vector2 GetTileWorldPosition(int coordinateX, int coordinateY, float scale = 1)
        {
            // Inverse of the coordinate lookup: with the numbers above, Tx 101 and Ty 198 give
            // (256, 512).
            var x = (coordinateX - _firstTileTx) * _tileSize.x * scale;
            var y = (coordinateY - _firstTileTy) * _tileSize.y * scale;
            return new Vector2(x + _firstTilePosition.x + _moveOffset.x * scale,
                -y + _firstTilePosition.y + _moveOffset.y * scale);
        }


        public void Move(Vector2 moveVector)
        {
            _moveOffset += moveVector;
            // Every held tile moves by the same vector that is added to the offset, so tiles and
            // conversions stay in step.
            _tiles.Values.ForEach(t => { t.rectTransform.anchoredPosition += moveVector; });
        }

        public void ResetMove()
        {
            _tiles.Values.ForEach(t => { t.rectTransform.anchoredPosition -= _moveOffset; });

            _moveOffset = Vector2.zero;
        }

        /// <summary>
        /// Returns accumulated offset 
        /// </summary>
        public Vector2 GetMoveOffset()
        {
            return _moveOffset;
        }

        public List<Vector2Int> GetTilesCoords(Rect rect, int padding, float scale)
        {
            var result = new List<Vector2Int>();
            // Scales below 0.01 return an empty list instead of dividing by a near-zero tile size.
            if (scale < 0.01f) return result;
            // Two extra tiles per axis cover partial tiles at the edges. Example: rect 1024×768,
            // tile 256, scale 1, padding 1 gives widthTiles 6 and heightTiles 5, so x spans center
            // ±4 and y center ±3, 63 indices in all.
            var widthTiles = (int)(rect.width / (_tileSize.x * scale)) + 2;
            var heightTiles = (int)(rect.height / (_tileSize.y * scale)) + 2;
            // The half-tile point passed through the scaled overload yields the tile at the grid
            // origin, which serves as the center.
            var centerTileCoordinates = GetTileCoordinates(_tileSize.x / 2, - _tileSize.y / 2, scale);
            var minX = centerTileCoordinates.x - widthTiles / 2 - padding;
            var maxX = centerTileCoordinates.x + widthTiles / 2 + padding;
            var minY = centerTileCoordinates.y - heightTiles / 2 - padding;
            var maxY = centerTileCoordinates.y + heightTiles / 2 + padding;
            for (var x = minX; x <= maxX; x++)
            {
                for (var y = minY; y <= maxY; y++) 
                    result.Add(new Vector2Int(x, y));
            }

            return result;
        }
    }
}
