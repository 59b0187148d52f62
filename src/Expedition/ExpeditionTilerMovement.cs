/*
 * Positions the tile layers of every zoom level from one map position.
 */
using MapOperator.Runtime.TileSelector;
using MapOperator.Runtime.TileSelector.Grid;
using UnityEngine;

namespace Expedition
{
    public class ExpeditionTilerMovement : TilerMovement
    {
        private readonly TileLayers _layers;
        private readonly TilesManager _tilesManager;
        
        public ExpeditionTilerMovement(TileLayers layers, TilesManager tilesManager) : base(layers, tilesManager)
        {
            _layers = layers;
            _tilesManager = tilesManager;
        }

        /// <summary>
        /// Starts at MaxZoom with the given position and halves it for each lower level, so (800,
        /// 400) at MaxZoom becomes (400, 200) one level down. Each level's tiles are reset before
        /// moving, and its move layer gets the same anchored position.
        /// </summary>
        public void SetPosition(Vector2 position)
        {
            var currentPosition = position;
            for (var i = _tilesManager.MaxZoom; i >= _tilesManager.MinZoom; i--)
            {
                var zoomedTiles = _tilesManager.GetTiles(i);
                zoomedTiles.ResetMove();
                zoomedTiles.Move(currentPosition);
                _layers.GetMoveLayer(i).anchoredPosition = currentPosition;
                currentPosition /= 2f;
            }
        }
    }
}
