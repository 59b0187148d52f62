/*
 * Tests the IP look-up downloader against a local HTTP server that answers a fixed JSON body.
 * LookUpFrom points the first generate server at that server, runs one look-up, counts
 * OnLookUpFound events and returns both results. The config is destroyed before the return, and
 * the using declarations dispose the token and the server as the method exits.
 */
using System.Text;
using System.Threading.Tasks;
using MapOperator.Runtime.Configs;
using MapOperator.Runtime.Providers.Downloaders;
using MapOperator.Runtime.Utils.Async;
using MapTiler;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class IpLookUpTests
    {
        private const string Answer = "{\"country\":\"Poland\",\"city\":\"Warsaw\",\"latitude\":52.23,\"longitude\":21.01," +
            "\"cityTranslations\":{\"pl\":\"Warszawa\"},\"countryTranslations\":{\"de-DE\":\"Polen\"}}";

        private static async Task<(IPLookUpDownloader.LookUp result, int events)> LookUpFrom(int status)
        {
            // Only /ip-query gets the chosen status; any other path gets 404 with the same body.
            using var server = new LocalServer(path => (path == "/ip-query" ? status : 404, Encoding.UTF8.GetBytes(Answer)));
            var config = ScriptableObject.CreateInstance<ServersConfig>();
            config.GenerateServers[0].Url = server.Url;
            var downloader = new IPLookUpDownloader(new RequestsDispatcher(config));
            int events = 0;
            downloader.OnLookUpFound += _ => events++;
            using var token = new UnityCancellationTokenSource();
            var result = await downloader.GetLookUpAsync(token);
            Object.DestroyImmediate(config);
            return (result, events);
        }

        [Fact]
        public async Task PlayerLocationComesFromTheLookUpServerWithTranslatedNames()
        {
            var (lookUp, events) = await LookUpFrom(200);

            Assert.Equal(1, events);
            Assert.Equal(52.23, lookUp.latitude, 5);
            // The translation lookups fall back to the defaults. "pl-PL" finds the "pl" entry, and
            // "en" has no entry, so it gives the default city. "de" does not match the "de-DE"
            // key, so it gives the default country.
            Assert.Equal("Warszawa", lookUp.GetCityTranslation("pl-PL"));
            Assert.Equal("Warsaw", lookUp.GetCityTranslation("en"));
            Assert.Equal("Polen", lookUp.GetCountryTranslation("de-DE"));
            Assert.Equal("Poland", lookUp.GetCountryTranslation("de"));
        }

        [Fact]
        public async Task FailedLookUpGivesNothingAndRaisesNoEvent()
        {
            // A 500 status must give a null result and raise no event.
            var (lookUp, events) = await LookUpFrom(500);

            Assert.Null(lookUp);
            Assert.Equal(0, events);
        }
    }
}
