/*
 * Starts one provider request per grid tile, all at once, and waits for every one of them. Each
 * answer, or an empty Stats when there is no data, is stored under its tile in a concurrent
 * dictionary. A cache parameter built from the config and a retry count are passed to each request
 * handler. Once all requests have finished, the elapsed time, tile count and number of cache hits
 * are recorded as ServerUserData.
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
using MapOperator.Runtime.Providers.Settings;
using MapOperator.Runtime.ResultHandlers;
using Stats = MapOperator.Runtime.Data.Dto.TileStats;

namespace MapOperator.Runtime.Generators.TileStats
{
    /// <summary>
    /// Downloads the statistics of every tile of the grid. Tiles whose statistics cannot be loaded
    /// get empty statistics.
    /// </summary>
    public class TileStatsGenerator : Generator, IHasResult<ConcurrentDictionary<UnityTile, Stats>>, IServerUser
    {
        private readonly TileGrid _tileGrid;
        private readonly DataRequestsDispatcher _dispatcher;
        private readonly TileStatsGeneratorConfig _config;
        /// <summary>
        /// A concurrent dictionary is needed because the per-tile tasks can store their results
        /// concurrently.
        /// </summary>
        private readonly ConcurrentDictionary<UnityTile, Stats> _stats = new ConcurrentDictionary<UnityTile, Stats>();

        public TileStatsGenerator(TileGrid tileGrid, DataRequestsDispatcher dispatcher, TileStatsGeneratorConfig config)
        {
            _tileGrid = tileGrid;
            _dispatcher = dispatcher;
            _config = config;
        }

        protected override async Task GenerateAsync(CancellationToken token)
        {
            // Without a config or cache config the handler gets a null cache parameter.
            var cache = _config != null && _config.CacheConfig != null ? new CacheParameters(_config.CacheConfig) : null;
            var tiles = _tileGrid.ToList();
            int done = 0;
            int fromCache = 0;
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            // No throttling happens here: every tile's request starts before any is awaited. If
            // one task throws, WhenAll rethrows and ServerUserData stays unset.
            await Task.WhenAll(tiles.Select(async tile =>
            {
                // Without a config each request uses a retry count of 2.
                var handler = new TileStatsResultHandler(tile.GoogleTile, cache, _config != null ? _config.RepeatNum : 2);
                var result = await new Provider<Stats>(handler, _dispatcher).GetResultAsync(token);
                if (result.FromCache)
                {
                    Interlocked.Increment(ref fromCache);
                }

                // A tile with no data gets empty statistics rather than a missing entry, so every
                // tile whose request completes is present in the result.
                _stats[tile] = result.Data ?? new Stats();
                // The counter is incremented atomically so that concurrent completions each count.
                // Example: with 10 tiles and 3 finished, progress is 0.3 whatever the order.
                Progress = (float)Interlocked.Increment(ref done) / tiles.Count;
            }));
            // This is null until every request has completed.
            ServerUserData = new ServerUserData(stopwatch.Elapsed, tiles.Count, fromCache);
        }

        public ConcurrentDictionary<UnityTile, Stats> GetResult() => _stats;

        public ServerUserData ServerUserData { get; private set; }
    }
}
