/*
 * Settings for tile statistics generation: a cache config that is serialized privately and read
 * through a property, and a retry count.
 */
using UnityEngine;

namespace MapOperator.Runtime.Configs
{
    [CreateAssetMenu(menuName = "Configs/Map/TileStats", fileName = "TileStatsGeneratorConfig")]
    public class TileStatsGeneratorConfig : GeneratorConfig
    {
        [SerializeField] private CacheConfig cacheConfig;
        public int RepeatNum = 2;

        public CacheConfig CacheConfig => cacheConfig;
    }
}
