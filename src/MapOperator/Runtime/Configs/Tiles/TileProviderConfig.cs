using MapOperator.Runtime.Configs;
using UnityEngine;

namespace MapOperator.Runtime.Configs.Tiles
{
    /// <summary>
    /// Where map data tiles come from: the zoom they are requested at and their cache.
    /// </summary>
    [CreateAssetMenu(menuName = "Configs/Map/TileProvider", fileName = "TileProviderConfig")]
    public class TileProviderConfig : GeneratorConfig
    {
        public int Zoom = 15;
        public int RepeatNum = 2;
        public CacheConfig CacheConfig;
        public string RequestName = "data-tile";
    }
}
