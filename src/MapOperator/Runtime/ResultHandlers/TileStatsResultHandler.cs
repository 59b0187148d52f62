/*
 * Builds the tile-stats request for one tile, passing its zoom, x and y as query values, and names
 * the tile's cache file after the same three numbers.
 */
using MapOperator.Runtime.Configs;
using MapOperator.Runtime.Configs.Parameters;
using MapOperator.Runtime.Data.Dto;
using MapOperator.Runtime.Geography.Tiles;
using MapOperator.Runtime.Providers.Downloaders;

namespace MapOperator.Runtime.ResultHandlers
{
    /// <summary>
    /// Statistics of one tile ("tile-stats" request), cached per tile.
    /// </summary>
    public class TileStatsResultHandler : JsonResultHandler<TileStats>
    {
        private readonly GoogleTile _tile;

        public TileStatsResultHandler(GoogleTile tile, CacheParameters cacheParameters, int repeatNum = 2) : base(cacheParameters, repeatNum)
        {
            _tile = tile;
        }

        public override URLRequest GetURLRequest()
        {
            return new URLRequest(new URLParameters.Builder(RequestSpecification.GetRequest("tile-stats"))
                .Add("z", _tile.Zoom).Add("x", _tile.Tx).Add("y", _tile.Ty).Build());
        }

        /// <summary>
        /// For example, a tile at zoom 12, x 2048, y 1361 is cached as stats_12_2048_1361, so each
        /// tile gets its own file.
        /// </summary>
        public override string GetFileName() => $"stats_{_tile.Zoom}_{_tile.Tx}_{_tile.Ty}";
    }
}
