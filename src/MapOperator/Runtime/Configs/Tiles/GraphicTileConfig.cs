using MapOperator.Runtime.Configs;
using UnityEngine;

namespace MapOperator.Runtime.Configs.Tiles
{
    /// <summary>
    /// Raster map tiles: the style asked for, their cache and retries.
    /// </summary>
    [CreateAssetMenu(menuName = "Configs/Map/GraphicTile", fileName = "GraphicTileConfig")]
    public class GraphicTileConfig : GeneratorConfig
    {
        public string Style = "default";
        public int RepeatNum = 2;
        public CacheConfig CacheConfig;
        public string RequestName = "graphic-tile";
    }
}
