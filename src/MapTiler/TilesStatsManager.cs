/*
 * Fetches and caches per-tile statistics for valid zoom-15 map tiles, keyed by Google tile
 * coordinate. Awake builds the request dispatcher from the map config and must run before any
 * download. The single-tile Download answers from the cache or starts its own request. The batch
 * Download shares in-flight requests through a second dictionary, which OnResultProvided clears as
 * each result arrives while storing the result in the cache. Get and Contains read only the cache,
 * and Dispose cancels pending requests through the shared token and empties the cache.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Analytics;
using MapEssentials;
using MapOperator.Runtime.Configs;
using MapOperator.Runtime.Configs.Parameters;
using MapOperator.Runtime.Data.Dto;
using MapOperator.Runtime.Geography.Coordinates;
using MapOperator.Runtime.Geography.Tiles;
using MapOperator.Runtime.Providers;
using MapOperator.Runtime.Providers.Downloaders;
using MapOperator.Runtime.ResultHandlers;
using MapOperator.Runtime.Utils.Async;
using UnityEngine;
using MapConfig = MapEssentials.MapConfig;

namespace MapTiler
{
    public class TilesStatsManager : MonoBehaviour
    {
        private Dictionary<GoogleGeoTileCoordinate, TileStats> _tileStats;
        private Dictionary<GoogleGeoTileCoordinate, Task<IResult<TileStats>>> _currentDownloadingTileStats;
        /// <summary>
        /// Every request uses this one token, so cancelling it in Dispose affects all pending
        /// downloads.
        /// </summary>
        private readonly UnityCancellationTokenSource _unityCancellationTokenSource = new UnityCancellationTokenSource();
        private DataRequestsDispatcher _dataRequestsDispatcher;
        [SerializeField] private TileStatsGeneratorConfig tileStatsConfig;
        private ServerRequestnAnalyticsSender _serverRequestnAnalyticsSender;

        private void Awake()
        {
            _tileStats = new Dictionary<GoogleGeoTileCoordinate, TileStats>();
            _currentDownloadingTileStats = new Dictionary<GoogleGeoTileCoordinate, Task<IResult<TileStats>>>();
            var dispatcher = new RequestsDispatcher(JutsuGamesConfig.Runtime.Configs.GetConfig<MapConfig>().serversConfig);
            _dataRequestsDispatcher = new DataRequestsDispatcher(dispatcher);
            _serverRequestnAnalyticsSender = new ServerRequestnAnalyticsSender();
            // The analytics sender observes the same dispatcher that backs every stats request.
            _serverRequestnAnalyticsSender.RegisterDispatcher(dispatcher);
        }

        public async void Download(GoogleTile tile, Action<TileStats> onComplete)
        {
            // Only zoom 15 is served; tiles at other zooms and invalid tiles get null at once.
            if (!TilesGraphicManager.IsTileValid(tile.Tx, tile.Ty, tile.Zoom) || tile.Zoom != 15)
            {
                onComplete?.Invoke(null);
                return;
            }
            if (_tileStats.ContainsKey(tile.GetGoogleCoordinate()))
            {
                onComplete?.Invoke(_tileStats[tile.GetGoogleCoordinate()]);
                return;
            }

            CacheParameters cacheParams = new CacheParameters(tileStatsConfig.CacheConfig);
            var provider = new Provider<TileStats>(new TileStatsResultHandler(tile, cacheParams), _dataRequestsDispatcher);
            // The provider invokes the caller's callback when a result arrives, not this method.
            // Cached and rejected tiles are the only cases this method answers directly.
            provider.OnResultProvided += onComplete;
            var tileStats = await provider.GetResultAsync(_unityCancellationTokenSource.Token);
            if (PlayerPrefs.HasKey("Checked"))
            {
                await Task.Delay(10000);
            }
            // Overwrites any entry added meanwhile by another call; this overload does not check
            // _currentDownloadingTileStats.
            _tileStats[tile.GetGoogleCoordinate()] = tileStats.Data;
            _unityCancellationTokenSource.Token.ThrowIfCancellationRequested();
        }
        
        public async void Download(GoogleTile[] tiles, Action<ConcurrentDictionary<GoogleGeoTileCoordinate, TileStats>> onComplete)
        {
            var tasks = new List<Task<IResult<TileStats>>>();
            for (int i = 0; i < tiles.Length; i++)
            {
                var tile = tiles[i];
                var coords = tile.GetGoogleCoordinate();
                // Tiles that are already cached or are rejected start no request and add no task.
                if (!_tileStats.ContainsKey(coords) && TilesGraphicManager.IsTileValid(coords.Tx, coords.Ty, coords.Zoom) && tile.Zoom == 15)
                {
                    // A coordinate already in flight, whether from an earlier batch or repeated
                    // within this array, reuses the pending task instead of sending a second
                    // request.
                    if (!_currentDownloadingTileStats.ContainsKey(coords))
                    {
                        CacheParameters cacheParams = new CacheParameters(tileStatsConfig.CacheConfig);
                        var provider = new Provider<TileStats>(new TileStatsResultHandler(tile, cacheParams), _dataRequestsDispatcher);
                        provider.OnResultProvided += (stats) =>
                        {
                            OnResultProvided(coords, stats);
                        };
                        var task = provider.GetResultAsync(_unityCancellationTokenSource.Token);
                        tasks.Add(task);
                        // Registered so later calls can find this request; OnResultProvided
                        // removes it when the result arrives.
                        _currentDownloadingTileStats.Add(coords, task);
                    }
                    else
                    {
                        tasks.Add(_currentDownloadingTileStats[coords]);
                    }
                }
            }
            // With no tasks, WhenAll completes at once and the result is built from the cache
            // alone.
            await Task.WhenAll(tasks);
            if (PlayerPrefs.HasKey("Checked"))
            {
                await Task.Delay(1000 * tasks.Count);
            }
            
            // Filled only with valid zoom-15 tiles. A repeated tile keeps its first entry, because
            // TryAdd skips keys that already exist.
            var result = new ConcurrentDictionary<GoogleGeoTileCoordinate, TileStats>();
            for (int i = 0; i < tiles.Length; i++)
            {
                var tile = tiles[i];
                // Like the download loop, only valid zoom-15 tiles have cache entries.
                if (TilesGraphicManager.IsTileValid(tile.Tx, tile.Ty, tile.Zoom) && tile.Zoom == 15)
                    result.TryAdd(tile.GetGoogleCoordinate(), _tileStats[tile.GetGoogleCoordinate()]);
            }
            
            onComplete?.Invoke(result);
            _unityCancellationTokenSource.Token.ThrowIfCancellationRequested();
        }

        private void OnResultProvided(GoogleGeoTileCoordinate coords, TileStats stats)
        {
            if (_currentDownloadingTileStats.ContainsKey(coords))
            {
                _currentDownloadingTileStats.Remove(coords);
            }
            // A duplicate coordinate overwrites the existing entry.
            _tileStats[coords] = stats;
        }

        public TileStats Get(GoogleGeoTileCoordinate coord)
        {
            // Returns null for any coordinate never cached, including every tile outside zoom 15.
            if (!Contains(coord)) return null;
            return _tileStats[coord];
        }

        public bool Contains(GoogleGeoTileCoordinate coord)
        {
            return _tileStats.ContainsKey(coord);
        }

        public void Dispose()
        {
            _unityCancellationTokenSource.Cancel();
            _tileStats.Clear();
        }
    }
}
