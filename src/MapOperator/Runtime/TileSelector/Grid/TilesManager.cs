/*
 * Holds at most one grid per zoom and tears all of them down together. MinZoom and MaxZoom are
 * stored exactly as given. Grids are added separately, so a zoom may have none.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MapOperator.Runtime.TileSelector.Grid
{
    /// <summary>
    /// The tile grids of the tile selector, one per zoom from MinZoom to MaxZoom.
    /// </summary>
    public class TilesManager
    {
        private readonly Dictionary<int, TileGrid> _grids = new Dictionary<int, TileGrid>();

        public int MinZoom { get; }
        public int MaxZoom { get; }

        public TilesManager(int minZoom, int maxZoom)
        {
            MinZoom = minZoom;
            MaxZoom = maxZoom;
        }

        public bool HaveTile(int zoom) => _grids.ContainsKey(zoom);

        public void AddGrid(TileGrid grid, int zoom) => _grids[zoom] = grid;

        public TileGrid GetTiles(int zoom) => _grids.TryGetValue(zoom, out var grid) ? grid : null;

        public Vector2 GetMoveOffset(int zoom) => _grids.TryGetValue(zoom, out var grid) ? grid.GetMoveOffset() : Vector2.zero;

        public IEnumerable<TileGrid> GetGrids() => _grids.Values;

        public void DestroyTiles()
        {
            foreach (var grid in _grids.Values)
            {
                // GetTiles returns a copy, so removing tiles from the grid during this loop is
                // allowed.
                foreach (var tile in grid.GetTiles())
                {
                    grid.RemoveTile(tile);
                    tile.Destroy();
                    // Unity's overloaded null test skips destroying the game object when the tile
                    // component has already been destroyed.
                    if (tile != null)
                    {
                        Object.Destroy(tile.gameObject);
                    }
                }
            }

            // Clearing after the loop keeps the dictionary unchanged while its values are being
            // enumerated.
            _grids.Clear();
        }
    }
}
