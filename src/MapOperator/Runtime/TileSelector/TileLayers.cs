using System.Collections.Generic;
using UnityEngine;

namespace MapOperator.Runtime.TileSelector
{
    /// <summary>
    /// One scaled layer per zoom under this object, each holding a move layer that pans its tiles.
    /// </summary>
    public class TileLayers : MonoBehaviour
    {
        private readonly Dictionary<int, RectTransform> _layers = new Dictionary<int, RectTransform>();
        private readonly Dictionary<int, RectTransform> _moveLayers = new Dictionary<int, RectTransform>();

        public int MinLayer { get; private set; }
        public int MaxLayer { get; private set; }

        /// <summary>
        /// Creates the layers; coarser zooms come first so finer tiles draw on top.
        /// </summary>
        public void Init(int minZoom, int maxZoom)
        {
            MinLayer = minZoom;
            MaxLayer = maxZoom;
            for (int zoom = minZoom; zoom <= maxZoom; zoom++)
            {
                if (_layers.ContainsKey(zoom))
                {
                    continue;
                }

                var layer = (RectTransform)new GameObject($"Layer_{zoom}", typeof(RectTransform)).transform;
                layer.SetParent(transform, false);
                var moveLayer = (RectTransform)new GameObject($"MoveLayer_{zoom}", typeof(RectTransform)).transform;
                moveLayer.SetParent(layer, false);
                _layers[zoom] = layer;
                _moveLayers[zoom] = moveLayer;
            }
        }

        public RectTransform GetLayer(int zoom) => _layers.TryGetValue(zoom, out var layer) ? layer : null;

        public RectTransform GetMoveLayer(int zoom) => _moveLayers.TryGetValue(zoom, out var layer) ? layer : null;

        public IEnumerable<int> Zooms => _layers.Keys;
    }
}
