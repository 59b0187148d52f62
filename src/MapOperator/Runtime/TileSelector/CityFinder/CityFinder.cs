/*
 * Runs two lookups along the same path: each builds a one-off JSON handler from a cache file name
 * and request parameters, and a Provider built from that handler and the request dispatcher yields
 * the result. Name searches use the search cache parameters and report through events as well as
 * through the return value. Tile lookups use the tile cache parameters and only return the data.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MapOperator.Runtime.Configs;
using MapOperator.Runtime.Configs.Parameters;
using MapOperator.Runtime.Data.Dto;
using MapOperator.Runtime.Geography.Tiles;
using MapOperator.Runtime.Providers;
using MapOperator.Runtime.Providers.Downloaders;
using MapOperator.Runtime.ResultHandlers;
using MapOperator.Runtime.Utils.Async;

namespace MapOperator.Runtime.TileSelector.CityFinder
{
    /// <summary>
    /// Searches cities by name ("city-search") and lists the cities on a tile ("tile-cities"),
    /// through the servers and the caches.
    /// </summary>
    public class CityFinder
    {
        private readonly RequestsDispatcher _requestsDispatcher;
        private readonly CacheParameters _searchCache;
        private readonly CacheParameters _tileCache;

        public event Action<CitySuggestion[]> OnCitySuggestionsFound;
        public event Action<IResult<CitySuggestions>> OnFailedCitySuggestion;

        public CityFinder(RequestsDispatcher requestsDispatcher, CacheParameters searchCache, CacheParameters tileCache)
        {
            _requestsDispatcher = requestsDispatcher;
            _searchCache = searchCache;
            _tileCache = tileCache;
        }

        /// <summary>
        /// Raises OnCitySuggestionsFound with the matches, or OnFailedCitySuggestion and returns an
        /// empty array.
        /// </summary>
        public async Task<CitySuggestion[]> FindCityAsync(string cityName, string language, UnityCancellationTokenSource cancellationTokenSource)
        {
            // The cache name holds both the language and the query, so one name searched in two
            // languages is cached separately, e.g. search_en_Paris and search_fr_Paris.
            var handler = new Handler<CitySuggestions>(_searchCache, $"search_{language}_{cityName}",
                new URLParameters.Builder(RequestSpecification.GetRequest("city-search")).Add("query", cityName).Add("lang", language).Build());
            var result = await new Provider<CitySuggestions>(handler, _requestsDispatcher).GetResultAsync(cancellationTokenSource.Token);
            // A missing result and a result without features both count as failure. The caller
            // then gets an empty array rather than null.
            if (result.Data?.features == null)
            {
                OnFailedCitySuggestion?.Invoke(result);
                return new CitySuggestion[0];
            }

            OnCitySuggestionsFound?.Invoke(result.Data.features);
            return result.Data.features;
        }

        /// <summary>
        /// The cities on the tile; null when they could not be loaded.
        /// </summary>
        public async Task<TileCitySuggestion[]> FindCityAsync(GoogleTile tile, CancellationToken token)
        {
            // The cache name is built from zoom, x and y, e.g. cities_12_2048_1361, so each tile's
            // city list is kept apart from its stats file, which is named stats_12_2048_1361.
            var handler = new Handler<TileCitySuggestion[]>(_tileCache, $"cities_{tile.Zoom}_{tile.Tx}_{tile.Ty}",
                new URLParameters.Builder(RequestSpecification.GetRequest("tile-cities")).Add("z", tile.Zoom).Add("x", tile.Tx).Add("y", tile.Ty).Build());
            var result = await new Provider<TileCitySuggestion[]>(handler, _requestsDispatcher).GetResultAsync(token);
            return result.Data;
        }

        /// <summary>
        /// Carries a ready-made request and file name, so one handler type serves both lookups. The
        /// base class is given a repeat count of 1.
        /// </summary>
        private class Handler<T> : JsonResultHandler<T> where T : class
        {
            private readonly string _fileName;
            private readonly URLParameters _url;

            public Handler(CacheParameters cache, string fileName, URLParameters url) : base(cache, 1)
            {
                _fileName = fileName;
                _url = url;
            }

            public override URLRequest GetURLRequest() => new URLRequest(_url);

            public override string GetFileName() => _fileName;
        }
    }
}
