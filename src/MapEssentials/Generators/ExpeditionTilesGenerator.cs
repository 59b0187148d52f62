/*
 * Gathers tile statistics for a 9×9 block of zoom-15 tiles around the centre of the tile grid and
 * exposes them as a concurrent dictionary keyed by tile coordinate. The constructor sorts the
 * block. Tiles inside ExpeditionGrid's zone are skipped, and tiles the TilesStatsManager already
 * holds are copied straight into the result. Each remaining tile gets a Provider whose callback
 * stores its answer. GenerateAsync starts every provider at once, waits for all of them, and
 * records timing and cache-hit counts as ServerUserData.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Expedition;
using MapOperator.Runtime.Configs.Parameters;
using MapOperator.Runtime.Data.Dto;
using MapOperator.Runtime.Generators.Interfaces;
using MapOperator.Runtime.Geography.Coordinates;
using MapOperator.Runtime.Geography.Tiles;
using MapOperator.Runtime.Providers;
using MapOperator.Runtime.Providers.Settings;
using MapOperator.Runtime.ResultHandlers;
using UnityEngine;

namespace MapEssentials.Generators
{

    public class ExpeditionTilesGenerator : Generator, IHasResult<ConcurrentDictionary<GoogleGeoTileCoordinate, TileStats>>,
        IServerUser
    {
        /// <summary>
        /// Read only while the provider list is built; the constructor disposes it right
        /// afterwards.
        /// </summary>
        private readonly MapTiler.TilesStatsManager _statsManager;
        
        private readonly List<Provider<TileStats>> _tiles;
        private readonly ConcurrentDictionary<GoogleGeoTileCoordinate, TileStats> _stats;
        /// <summary>
        /// Number of providers that have answered, kept as a float so the Progress division needs
        /// no cast.
        /// </summary>
        private float _tilesDone;
        
        private ServerUserData _serverUserData;

        public ServerUserData ServerUserData => _serverUserData;

        public ExpeditionTilesGenerator(TileGrid tileGrid, 
            MapOperator.Runtime.Providers.Downloaders.DataRequestsDispatcher requestsDispatcher,
            MapOperator.Runtime.Configs.TileStatsGeneratorConfig tileStatsGeneratorConfig,
            MapTiler.TilesStatsManager statsManager)
        {
            _stats = new ConcurrentDictionary<GoogleGeoTileCoordinate, TileStats>();
            _tiles = new List<Provider<TileStats>>();
            _statsManager = statsManager;
            CreateProvidersCollection(tileGrid, requestsDispatcher, tileStatsGeneratorConfig);
            _statsManager.Dispose();
        }

        protected override async Task GenerateAsync(CancellationToken token)
        {
            await LoadStats(token);
            // Set explicitly, which also covers the case of no providers, where no callback ever
            // updates Progress.
            Progress = 1;
        }

        private void CreateProvidersCollection(TileGrid tileGrid, MapOperator.Runtime.Providers.Downloaders.DataRequestsDispatcher requestsDispatcher,
            MapOperator.Runtime.Configs.TileStatsGeneratorConfig tileStatsGeneratorConfig)
        {
            // The centre is StartingTile plus half the width in x and minus half the height in y.
            // Example: Tx 100, Ty 50, width 10 and height 6 give (105, 47), so i runs from 101 to
            // 109 and j from 43 to 51.
            var centerCoordinate =
                new GoogleGeoTileCoordinate(tileGrid.StartingTile.Tx + tileGrid.Width / 2,
                    tileGrid.StartingTile.Ty - tileGrid.Height / 2,
                    tileGrid.StartingTile.Zoom);
            for (int i = centerCoordinate.Tx - 4; i <= centerCoordinate.Tx + 4; i++)
            {
                for (int j = centerCoordinate.Ty - 4; j <= centerCoordinate.Ty + 4; j++)
                {
                    var coord = new GoogleTile(i, j, 15);

                    if (ExpeditionGrid.IsInZone(coord.GetGoogleCoordinate()))
                        continue;

                    if (_statsManager.Contains(coord.GetGoogleCoordinate()))
                    {
                        _stats.TryAdd(coord.GetGoogleCoordinate(), _statsManager.Get(coord.GetGoogleCoordinate()));

                        continue;
                    }

                    CacheParameters cacheParameters = new CacheParameters(tileStatsGeneratorConfig.CacheConfig, null);
                    var provider = new Provider<TileStats>(new TileStatsResultHandler(coord, cacheParameters), requestsDispatcher);
                    // Each lambda captures its own coord, so every result is stored under the tile
                    // that requested it.
                    provider.OnResultProvided += result => OnResultProvided(result, coord.GetGoogleCoordinate());
                    _tiles.Add(provider);
                }
            }
        }
        
        public ConcurrentDictionary<GoogleGeoTileCoordinate, TileStats> GetResult()
        {
            return _stats;
        }

        private async Task LoadStats(CancellationToken token)
        {
            Task<IResult<TileStats>>[] tileLoadingTasks = new Task<IResult<TileStats>>[_tiles.Count];
            Stopwatch sw = Stopwatch.StartNew();
            for (int i = 0; i < _tiles.Count; i++)
            {
                tileLoadingTasks[i] = _tiles[i].GetResultAsync(token);
            }

            await Task.WhenAll(tileLoadingTasks);

            int loadedFromCacheCount = 0;
            // A result of type CacheResult counts as served from cache; ServerUserData gets the
            // elapsed time, the number of requests and that cache count.
            for (int i = 0; i < tileLoadingTasks.Length; i++)
            {
                if (tileLoadingTasks[i].Result is CacheResult<TileStats>)
                    loadedFromCacheCount += 1;
            }
            sw.Stop();
            _serverUserData = new ServerUserData(sw.Elapsed, tileLoadingTasks.Length, loadedFromCacheCount);

            // Checked only after ServerUserData is set, so a cancelled run still records its
            // timing.
            token.ThrowIfCancellationRequested();
        }


        public void OnResultProvided(TileStats result, GoogleGeoTileCoordinate tile)
        {
            // Each answer adds 1 / provider count, e.g. 0.05 with 20 providers; tiles copied from
            // the stats manager are not counted. TryAdd keeps the first result for a tile.
            Progress = ++_tilesDone / _tiles.Count;
            _stats.TryAdd(tile, result);
        }
    }
}
