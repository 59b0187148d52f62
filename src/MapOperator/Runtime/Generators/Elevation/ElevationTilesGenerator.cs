/*
 * Fetches the "elevation-tile" image for every grid tile, with all requests running at once. Each
 * URL is filled with the tile's z, x and y. The bytes of each non-empty answer are stored in Tiles
 * by tile, and progress counts the finished requests.
 */
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MapOperator.Runtime.Configs;
using MapOperator.Runtime.Configs.Parameters;
using MapOperator.Runtime.Generators.Interfaces;
using MapOperator.Runtime.Geography.Tiles;
using MapOperator.Runtime.Providers;
using MapOperator.Runtime.Providers.Downloaders;
using MapOperator.Runtime.ResultHandlers.Interfaces;
using MapOperator.Runtime.Utils.Attributes;

namespace MapOperator.Runtime.Generators.Elevation
{
    /// <summary>
    /// Downloads the elevation image ("elevation-tile") of every tile of the grid and keeps its
    /// bytes. Tiles without an answer are left out.
    /// </summary>
    public class ElevationTilesGenerator : Generator
    {
        [GeneratorInject(false)] private TileGrid _tileGrid;
        [GeneratorInject(false)] private RequestsDispatcher _requestsDispatcher;

        /// <summary>
        /// The dictionary is concurrent because the download continuations can write to it at the
        /// same time.
        /// </summary>
        private readonly ConcurrentDictionary<UnityTile, byte[]> _tiles = new ConcurrentDictionary<UnityTile, byte[]>();

        public ConcurrentDictionary<UnityTile, byte[]> Tiles => _tiles;

        protected override async Task GenerateAsync(CancellationToken token)
        {
            var tiles = _tileGrid.ToList();
            int done = 0;
            // All tile requests start together and are awaited as one, so a single failing task
            // makes the whole WhenAll fault.
            await Task.WhenAll(tiles.Select(async tile =>
            {
                var url = new URLParameters.Builder(RequestSpecification.GetRequest("elevation-tile"))
                    .Add("z", tile.GoogleTile.Zoom).Add("x", tile.GoogleTile.Tx).Add("y", tile.GoogleTile.Ty).Build();
                var result = await new Provider<byte[]>(new Handler(url), _requestsDispatcher).GetResultAsync(token);
                // A tile whose result has no data is simply left out of Tiles.
                if (result.Data != null)
                {
                    _tiles[tile] = result.Data;
                }

                // The counter is incremented atomically because downloads finish concurrently; 3
                // of 12 done gives 0.25.
                Progress = (float)Interlocked.Increment(ref done) / tiles.Count;
            }));
        }

        private class Handler : IServerResultHandler<byte[]>
        {
            private readonly URLParameters _url;

            public Handler(URLParameters url)
            {
                _url = url;
            }

            /// <summary>
            /// Each request gets a RepeatNum of 1.
            /// </summary>
            public int RepeatNum => 1;

            public URLRequest GetURLRequest() => new URLRequest(_url);

            public Task<byte[]> ProcessURLResponse(URLResponse response, CancellationToken cancellationToken) => Task.FromResult(response.Data);

            /// <summary>
            /// Both null and zero-length answers fail validation.
            /// </summary>
            public ValueTask<bool> ValidateResult(byte[] result) => new ValueTask<bool>(result != null && result.Length > 0);
        }
    }
}
