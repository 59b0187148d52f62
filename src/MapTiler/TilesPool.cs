/*
 * Recycles TilerTile instances instead of creating and destroying them. Inactive tiles wait in a
 * queue under a container. Spawning moves a tile to the move layer for its zoom and activates it,
 * and returning a tile deactivates it and queues it again.
 */
using System.Collections.Generic;
using MapOperator.Runtime.Geography.Coordinates;
using MapOperator.Runtime.TileSelector;
using UnityEngine;
using Object = UnityEngine.Object;

namespace MapTiler
{
    public class TilesPool
    {
        private readonly Queue<TilerTile> _pool;
        private readonly RectTransform _poolContainer;
        private readonly TileLayers _layers;
        private readonly TilerTile _prefab;        

        public TilerTile SpawnFromPool(GoogleGeoTileCoordinate coordinate)
        {
            // Grows the pool by one instance when it is empty, so spawning never fails for lack of
            // tiles.
            if (_pool.Count == 0) IncreasePool();
            var tile = _pool.Dequeue();
            tile.transform.SetParent(_layers.GetMoveLayer(coordinate.Zoom));
            tile.gameObject.SetActive(true);
            return tile;
        }

        public void DestroyFromPool(TilerTile tilerTile)
        {
            tilerTile.gameObject.SetActive(false);
            // The tile stays under its current parent. Returning the same tile twice queues it
            // twice.
            _pool.Enqueue(tilerTile);
        }

        public TilesPool(int initSize, TilerTile prefab, RectTransform poolContainer, TileLayers layers)
        {
            _layers = layers;
            _prefab = prefab;
            _poolContainer = poolContainer;
            _pool = new Queue<TilerTile>();
            for (int i = 0; i < initSize; i++) IncreasePool();
        }
        
        private void IncreasePool()
        {
            var @new = Object.Instantiate(_prefab, _poolContainer);
            @new.gameObject.SetActive(false);
            _pool.Enqueue(@new);
        }
    }
}
