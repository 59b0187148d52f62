/*
 * Supplies the request and the cache file name for one tile's OSM data. The rest of the handling
 * is inherited from JsonResultHandler, which receives the cache parameters and retry count.
 * Missing parameters mean no cache parameters, 2 retries and the request name "data-tile".
 */
using MapOperator.Runtime.Configs;
using MapOperator.Runtime.Configs.Parameters;
using MapOperator.Runtime.Data.Dto;
using MapOperator.Runtime.Geography.Tiles;
using MapOperator.Runtime.Providers.Downloaders;

namespace MapOperator.Runtime.ResultHandlers
{
    /// <summary>
    /// The OSM objects of one tile, cached per tile.
    /// </summary>
    public class DataTileResultHandler : JsonResultHandler<DataTile>
    {
        private readonly GoogleTile _tile;
        private readonly TileProviderParameters _parameters;

        public DataTileResultHandler(GoogleTile tile, TileProviderParameters parameters) : base(parameters?.CacheParameters, parameters?.RepeatNum ?? 2)
        {
            _tile = tile;
            _parameters = parameters;
        }

        public override URLRequest GetURLRequest()
        {
            string request = _parameters?.RequestName ?? "data-tile";
            return new URLRequest(new URLParameters.Builder(RequestSpecification.GetRequest(request))
                .Add("z", _tile.Zoom).Add("x", _tile.Tx).Add("y", _tile.Ty).Build());
        }

        /// <summary>
        /// Example: zoom 15, x 100, y 200 gives "data_15_100_200", with no file extension.
        /// </summary>
        public override string GetFileName() => $"data_{_tile.Zoom}_{_tile.Tx}_{_tile.Ty}";
    }
}
