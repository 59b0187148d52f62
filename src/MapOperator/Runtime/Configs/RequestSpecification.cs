/*
 * Keeps a static table of named requests, each holding a path template and a flag for which server
 * group it targets. GetRequest looks a name up and Register adds or replaces an entry. The table
 * is shared across the process, so a registration changes what every later lookup returns.
 */
using System;
using System.Collections.Generic;

namespace MapOperator.Runtime.Configs
{
    /// <summary>
    /// A named request to the map servers: a path template with {placeholders} and whether it
    /// goes to the generate or the storage servers.
    /// </summary>
    public class RequestSpecification
    {
        /// <summary>
        /// Each key equals the name of its entry, the same keying Register uses with request.Name.
        /// Only data-tile is marked for the storage servers.
        /// </summary>
        private static readonly Dictionary<string, RequestSpecification> Requests = new Dictionary<string, RequestSpecification>
        {
            { "ip-query", new RequestSpecification("ip-query", "ip-query", false) },
            { "tile-stats", new RequestSpecification("tile-stats", "stats/{z}/{x}/{y}", false) },
            { "data-tile", new RequestSpecification("data-tile", "data/{z}/{x}/{y}", true) },
            { "graphic-tile", new RequestSpecification("graphic-tile", "tiles/{style}/{z}/{x}/{y}.png", false) },
            { "city-search", new RequestSpecification("city-search", "search?q={query}&lang={lang}", false) },
            { "tile-cities", new RequestSpecification("tile-cities", "cities/{z}/{x}/{y}", false) },
            { "biome", new RequestSpecification("biome", "biome?lat={lat}&lon={lon}", false) },
            { "weather", new RequestSpecification("weather", "weather?lat={lat}&lon={lon}", false) },
            { "elevation-tile", new RequestSpecification("elevation-tile", "elevation/{z}/{x}/{y}.png", false) }
        };

        public string Name { get; }
        public string PathTemplate { get; }
        public bool UsesStorageServers { get; }

        public RequestSpecification(string name, string pathTemplate, bool usesStorageServers)
        {
            Name = name;
            PathTemplate = pathTemplate;
            UsesStorageServers = usesStorageServers;
        }

        public static RequestSpecification GetRequest(string name)
        {
            if (!Requests.TryGetValue(name, out var request))
            {
                // Unknown names throw at once instead of returning null.
                throw new ArgumentException($"Unknown request '{name}'", nameof(name));
            }

            return request;
        }

        /// <summary>
        /// A name already present is replaced, the built-in ones included.
        /// </summary>
        public static void Register(RequestSpecification request) => Requests[request.Name] = request;
    }
}
