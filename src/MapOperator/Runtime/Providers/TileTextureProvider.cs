/*
 * Builder fixes the tile parameters and dispatcher, and Build makes one provider per tile whose
 * private Handler serves both the server and the cache side of Provider. The handler builds a
 * request from the configured request name and style plus the tile's zoom, x and y. It names the
 * cache file after the same three numbers and decodes the bytes as an image for both sources. A
 * texture that fails to decode becomes null, which validation rejects, so a broken cache file
 * leads to a download.
 */
using System.Threading;
using System.Threading.Tasks;
using MapOperator.Runtime.Configs;
using MapOperator.Runtime.Configs.Parameters;
using MapOperator.Runtime.Geography.Tiles;
using MapOperator.Runtime.Providers.Downloaders;
using MapOperator.Runtime.ResultHandlers.Interfaces;
using UnityEngine;

namespace MapOperator.Runtime.Providers
{
    /// <summary>
    /// Gets the raster image of one map tile as a texture.
    /// </summary>
    public class TileTextureProvider : Provider<Texture2D>
    {
        /// <summary>
        /// Private, so providers are created only through Builder with shared parameters.
        /// </summary>
        private TileTextureProvider(IResultHandler<Texture2D> handler, IRequestsDispatcher dispatcher) : base(handler, dispatcher)
        {
        }

        public class Builder
        {
            private readonly GraphicTileParameters _parameters;
            private readonly IRequestsDispatcher _dispatcher;

            public Builder(GraphicTileParameters parameters, IRequestsDispatcher dispatcher)
            {
                _parameters = parameters;
                _dispatcher = dispatcher;
            }

            public TileTextureProvider Build(GoogleTile tile) => new TileTextureProvider(new Handler(tile, _parameters), _dispatcher);
        }

        private class Handler : IServerResultHandler<Texture2D>, ICacheResultHandler<Texture2D>
        {
            private readonly GoogleTile _tile;
            private readonly GraphicTileParameters _parameters;

            public Handler(GoogleTile tile, GraphicTileParameters parameters)
            {
                _tile = tile;
                _parameters = parameters;
            }

            /// <summary>
            /// Missing parameters fall back to 2 retries, which is 3 attempts in Provider, and to
            /// no cache parameters, which disables the cache.
            /// </summary>
            public int RepeatNum => _parameters?.RepeatNum ?? 2;
            public CacheParameters CacheParameters => _parameters?.CacheParameters;

            public URLRequest GetURLRequest()
            {
                return new URLRequest(new URLParameters.Builder(RequestSpecification.GetRequest(_parameters?.RequestName ?? "graphic-tile"))
                    .Add("style", _parameters?.Style ?? "default").Add("z", _tile.Zoom).Add("x", _tile.Tx).Add("y", _tile.Ty).Build());
            }

            /// <summary>
            /// Example: zoom 15, x 100, y 200 gives "tile_15_100_200.png" in each cache directory.
            /// </summary>
            public string GetFileName() => $"tile_{_tile.Zoom}_{_tile.Tx}_{_tile.Ty}.png";

            public Task<Texture2D> ProcessURLResponse(URLResponse response, CancellationToken cancellationToken) => ProcessBytes(response.Data, cancellationToken);

            public Task<Texture2D> ProcessBytes(byte[] bytes, CancellationToken cancellationToken)
            {
                // Texture2D.LoadImage replaces the 2x2 placeholder size with the image's own size
                // when decoding succeeds.
                var texture = new Texture2D(2, 2);
                return Task.FromResult(texture.LoadImage(bytes) ? texture : null);
            }

            public ValueTask<bool> ValidateResult(Texture2D result) => new ValueTask<bool>(result != null);
        }
    }
}
