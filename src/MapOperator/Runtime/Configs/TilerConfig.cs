using System.Collections.Generic;
using JutsuGamesConfig.Runtime;
using MapOperator.Runtime.TileSelector;
using UnityEngine;

namespace MapOperator.Runtime.Configs
{
    /// <summary>
    /// The tile selector map: its zoom layers, tile size in pixels and camera feel.
    /// </summary>
    [CreateAssetMenu(menuName = "Configs/Map/Tiler", fileName = "TilerConfig")]
    public class TilerConfig : Config
    {
        public List<TileZoomRange> Layers = new List<TileZoomRange>();
        public int tileGraphicResolution = 256;
        public float minZoom = 3f;
        public float maxZoom = 15f;
        public float zoomSensitivity = 1f;
        public float moveSensitivity = 1f;
        public float zoomDuration = 0.25f;
    }
}
