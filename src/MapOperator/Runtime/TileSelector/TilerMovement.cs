using MapOperator.Runtime.TileSelector.Grid;
using UnityEngine;

namespace MapOperator.Runtime.TileSelector
{
    /// <summary>
    /// Pans all zoom layers together: a move on the finest layer is halved for each coarser zoom.
    /// </summary>
    public class TilerMovement
    {
        private readonly TileLayers _layers;
        private readonly TilesManager _tilesManager;

        public TilerMovement(TileLayers layers, TilesManager tilesManager)
        {
            _layers = layers;
            _tilesManager = tilesManager;
        }

        public virtual void Move(Vector2 offset)
        {
            var current = offset;
            for (int zoom = _tilesManager.MaxZoom; zoom >= _tilesManager.MinZoom; zoom--)
            {
                _tilesManager.GetTiles(zoom)?.Move(current);
                current /= 2f;
            }
        }
    }
}
