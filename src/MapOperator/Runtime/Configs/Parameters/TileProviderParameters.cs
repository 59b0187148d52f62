/*
 * Copies a TileProviderConfig into read-only values, falling back to zoom 15, two repeats and the
 * data-tile request when the config is null.
 */
using MapOperator.Runtime.Configs.Tiles;

namespace MapOperator.Runtime.Configs.Parameters
{
    public class TileProviderParameters
    {
        public int Zoom { get; }
        public int RepeatNum { get; }
        public string RequestName { get; }
        public CacheParameters CacheParameters { get; }

        public TileProviderParameters(TileProviderConfig config)
        {
            Zoom = config != null ? config.Zoom : 15;
            RepeatNum = config != null ? config.RepeatNum : 2;
            // An empty request name also falls back to data-tile, so a known name is always kept.
            RequestName = config != null && !string.IsNullOrEmpty(config.RequestName) ? config.RequestName : "data-tile";
            // No sub folder is added, so data tiles share the config's folders directly; this is
            // null without a cache config.
            CacheParameters = config != null && config.CacheConfig != null ? new CacheParameters(config.CacheConfig) : null;
        }
    }
}
