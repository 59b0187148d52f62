/*
 * Copies a GraphicTileConfig into read-only values, using the config's own defaults when it is
 * null. It builds the cache parameters with the style as sub folder, so each style gets its own
 * cache files.
 */
using MapOperator.Runtime.Configs.Tiles;

namespace MapOperator.Runtime.Configs.Parameters
{
    public class GraphicTileParameters
    {
        public string Style { get; }
        public int RepeatNum { get; }
        public string RequestName { get; }
        public CacheParameters CacheParameters { get; }

        public GraphicTileParameters(GraphicTileConfig config)
        {
            Style = config != null ? config.Style : "default";
            RepeatNum = config != null ? config.RepeatNum : 2;
            RequestName = config != null && !string.IsNullOrEmpty(config.RequestName) ? config.RequestName : "graphic-tile";
            // This is null when there is no config or no cache config.
            CacheParameters = config != null && config.CacheConfig != null ? new CacheParameters(config.CacheConfig, Style) : null;
        }
    }
}
