/*
 * Asks the server for the biome at a map tile's centre and remembers the last answer.
 * LoadBiomeData turns the tile into latitude and longitude and builds the "biome" request from
 * them. It then hands the private Handler and a new RequestsDispatcher on the stored servers
 * config to a FromServerProvider. The handler decodes the UTF-8 JSON body and accepts any non-null
 * object. The result, or a fresh T when no data came back, gets CopyFrom(DefaultBiome) and becomes
 * CurrentBiome.
 */
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MapOperator.Runtime.Configs;
using MapOperator.Runtime.Configs.Parameters;
using MapOperator.Runtime.Data.Biomes;
using MapOperator.Runtime.Geography;
using MapOperator.Runtime.Geography.Coordinates;
using MapOperator.Runtime.Providers;
using MapOperator.Runtime.Providers.Downloaders;
using MapOperator.Runtime.ResultHandlers.Interfaces;
using Newtonsoft.Json;

namespace MapOperator.Runtime.Data
{
    /// <summary>
    /// Finds the biome of the map location: the "biome" request for the location's coordinates,
    /// filled up with the default biome; the default alone when the servers cannot be reached.
    /// </summary>
    public class BiomesController
    {
        private readonly ServersConfig _serversConfig;

        public Biome DefaultBiome { get; set; }
        public Biome CurrentBiome { get; private set; }

        public BiomesController() : this(null)
        {
        }

        public BiomesController(ServersConfig serversConfig, Biome defaultBiome = null)
        {
            _serversConfig = serversConfig;
            DefaultBiome = defaultBiome;
        }

        public async Task<T> LoadBiomeData<T>(GoogleGeoTileCoordinate coordinate, CancellationToken token) where T : Biome, new()
        {
            // The tile goes to TMS, then to its centre in mercator meters, then to degrees, so the
            // query names the tile centre rather than a corner.
            var position = MercatorGrid.MetersToLatLon(MercatorGrid.TmsToCenterMeters(coordinate.ConvertToTileMapSystemCoordinate()));
            var url = new URLParameters.Builder(RequestSpecification.GetRequest("biome"))
                .Add("lat", position.Latitude.Lat).Add("lon", position.Longitude.Lon).Build();
            // Each call builds its own dispatcher and provider, so nothing is shared between
            // calls.
            var dispatcher = new RequestsDispatcher(_serversConfig);
            var result = await new FromServerProvider<T>(new Handler<T>(url), dispatcher).GetResultAsync(token);
            // A new T stands in when the provider gives no data, which is why T needs a
            // parameterless constructor.
            var biome = result.Data ?? new T();
            biome.CopyFrom(DefaultBiome);
            // Set only after the request returns, so a call that throws leaves the previous
            // CurrentBiome in place.
            CurrentBiome = biome;
            return biome;
        }

        private class Handler<T> : IServerResultHandler<T> where T : Biome
        {
            private readonly URLParameters _url;

            public Handler(URLParameters url)
            {
                _url = url;
            }

            /// <summary>
            /// One attempt per request.
            /// </summary>
            public int RepeatNum => 1;

            public URLRequest GetURLRequest() => new URLRequest(_url);

            public Task<T> ProcessURLResponse(URLResponse response, CancellationToken cancellationToken)
            {
                return Task.FromResult(JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(response.Data)));
            }

            /// <summary>
            /// Only a null result is rejected; any deserialized object counts as valid.
            /// </summary>
            public ValueTask<bool> ValidateResult(T result) => new ValueTask<bool>(result != null);
        }
    }
}
