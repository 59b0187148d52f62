/*
 * Takes the grid's center tile, converts its TMS coordinate to meters and then to latitude and
 * longitude, and builds the weather request URL with lat and lon parameters. It fetches the result
 * once through a server provider with a handler that decodes the UTF-8 JSON body into Weather. A
 * missing result leaves an empty Weather, so GetResult never returns null.
 */
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MapOperator.Runtime.Configs;
using MapOperator.Runtime.Configs.Parameters;
using MapOperator.Runtime.Generators.Interfaces;
using MapOperator.Runtime.Geography;
using MapOperator.Runtime.Geography.Coordinates;
using MapOperator.Runtime.Geography.Tiles;
using MapOperator.Runtime.Providers;
using MapOperator.Runtime.Providers.Downloaders;
using MapOperator.Runtime.ResultHandlers.Interfaces;
using MapOperator.Runtime.Utils.Attributes;
using Newtonsoft.Json;

namespace MapOperator.Runtime.Generators.Weather
{
    /// <summary>
    /// Downloads the yearly weather of the map centre ("weather" request). Without an answer the
    /// result has no days.
    /// </summary>
    public class WeatherGenerator : Generator, IHasResult<Weather>
    {
        [GeneratorInject(false)] private TileGrid _tileGrid;
        [GeneratorInject(false)] private RequestsDispatcher _requestsDispatcher;

        /// <summary>
        /// Starts empty, so GetResult before or without a successful run yields a Weather with no
        /// days.
        /// </summary>
        private Weather _weather = new Weather();

        protected override async Task GenerateAsync(CancellationToken token)
        {
            // The offset is half the width across and half the height in the negative direction
            // from the starting tile, using integer division; a width of 5 gives an offset of 2.
            var center = _tileGrid.StartingTile.OffsetTile(_tileGrid.Width / 2, -_tileGrid.Height / 2);
            var position = MercatorGrid.MetersToLatLon(MercatorGrid.TmsToCenterMeters(center.GetTsmCoordinate()));
            var url = new URLParameters.Builder(RequestSpecification.GetRequest("weather"))
                .Add("lat", position.Latitude.Lat).Add("lon", position.Longitude.Lon).Build();
            var result = await new FromServerProvider<Weather>(new Handler(url), _requestsDispatcher).GetResultAsync(token);
            // A missing or rejected answer falls back to an empty Weather.
            _weather = result.Data ?? new Weather();
        }

        public Weather GetResult() => _weather;

        private class Handler : IServerResultHandler<Weather>
        {
            private readonly URLParameters _url;

            public Handler(URLParameters url)
            {
                _url = url;
            }

            /// <summary>
            /// The request is tried only once.
            /// </summary>
            public int RepeatNum => 1;

            public URLRequest GetURLRequest() => new URLRequest(_url);

            public Task<Weather> ProcessURLResponse(URLResponse response, CancellationToken cancellationToken)
            {
                return Task.FromResult(JsonConvert.DeserializeObject<Weather>(Encoding.UTF8.GetString(response.Data)));
            }

            /// <summary>
            /// A null result or a null Days list is rejected, while an empty Days list still
            /// passes.
            /// </summary>
            public ValueTask<bool> ValidateResult(Weather result) => new ValueTask<bool>(result?.Days != null);
        }
    }
}
