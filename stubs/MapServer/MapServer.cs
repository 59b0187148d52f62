// Stand-in for the game's map servers: answers each map request with the plainest valid reply computed from the request, and searches from a small gazetteer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MapServer
{
    /// <summary>
    /// Listens on a base URL and answers: data tiles with five buildings, a street, a park and rubble,
    /// their statistics, blank graphic tiles, flat elevation tiles, searches and a tile's cities from a small gazetteer,
    /// a biome with the seasons of the hemisphere, a year of dry calm weather with a temperature that follows
    /// the latitude and the season, an address look-up that cannot place this machine, and the status check.
    /// </summary>
    public static class MapServer
    {
        private const int TileSize = 256;
        private const int Levels = 3;
        private const double HalfWorld = Math.PI * 6378137;

        private static readonly byte[] GraphicTile = UnityEngine.ImageConversion.SolidPng(TileSize, TileSize, 0xE0, 0xE0, 0xE0);
        // Terrain-RGB of height 0: -10000 + (R * 65536 + G * 256 + B) * 0.1.
        private static readonly byte[] ElevationTile = UnityEngine.ImageConversion.SolidPng(TileSize, TileSize, 0x01, 0x86, 0xA0);

        // The places a search finds, in the form the game's city search reads.
        private static readonly JArray Gazetteer = JArray.Parse(
            new StreamReader(typeof(MapServer).Assembly.GetManifestResourceStream("MapServer.Gazetteer.json")).ReadToEnd());

        private static HttpListener _listener;
        private static string _basePath = "/";

        public static void Start(string baseUrl)
        {
            Stop();
            var uri = new Uri(baseUrl);
            _basePath = uri.AbsolutePath.TrimEnd('/') + "/";
            _listener = new HttpListener();
            _listener.Prefixes.Add(uri.GetLeftPart(UriPartial.Authority) + "/");
            _listener.Start();
            var listener = _listener;
            Task.Run(() => Listen(listener));
        }

        public static void Stop()
        {
            _listener?.Close();
            _listener = null;
        }

        private static async Task Listen(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }

                _ = Task.Run(() => Answer(context));
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            path = path.StartsWith(_basePath) ? path.Substring(_basePath.Length) : path.TrimStart('/');
            string[] parts = path.Split('/');
            double lat = Number(context.Request.QueryString["lat"]);
            object json = null;
            byte[] png = null;
            int status = 200;
            switch (parts[0])
            {
                case "data":
                    json = DataTile((int)Number(parts[1]), (int)Number(parts[2]), (int)Number(parts[3]));
                    break;
                case "stats":
                    // Levels of three metres; the four small buildings have together the area of the large one.
                    double side = BuildingSide((int)Number(parts[1]), (int)Number(parts[3]));
                    json = new
                    {
                        buildings = new { count = 5, totalArea = 2 * side * side, totalVolume = 2 * side * side * Levels * 3 },
                        landusages = new[] { new { type = "park", area = 1f / 16 } }, amenities = new object[0],
                        roads = new[] { new { type = "residential", count = 1 } }, places = new object[0], connections = 0
                    };
                    break;
                case "tiles":
                    png = GraphicTile;
                    break;
                case "elevation":
                    png = ElevationTile;
                    break;
                case "search":
                    string query = context.Request.QueryString["q"] ?? "";
                    json = new { features = Gazetteer.Where(place => ((string)place["text"]).StartsWith(query, StringComparison.OrdinalIgnoreCase)) };
                    break;
                case "cities":
                    // The gazetteer's places that lie on the tile.
                    int tiles = 1 << (int)Number(parts[1]);
                    json = Gazetteer.Select(place => (place, lon: (double)place["geometry"]["coordinates"][0], lat: (double)place["geometry"]["coordinates"][1]))
                        .Where(p => (int)Math.Floor((p.lon + 180) / 360 * tiles) == (int)Number(parts[2])
                            && (int)Math.Floor((1 - Math.Asinh(Math.Tan(p.lat * Math.PI / 180)) / Math.PI) / 2 * tiles) == (int)Number(parts[3]))
                        .Select(p => new { name = (string)p.place["text"], country = (string)p.place["context"][0]["text"], p.lat, p.lon });
                    break;
                case "biome":
                    json = Biome(lat);
                    break;
                case "weather":
                    json = new { Days = Enumerable.Range(0, 365).Select(day => Day(lat, day)) };
                    break;
                case "ip-query":
                    // The asking address is this machine's, which no look-up service can place.
                    status = 404;
                    json = new { code = "IP_ADDRESS_NOT_FOUND", error = "The address " + context.Request.RemoteEndPoint.Address + " is not in the database." };
                    break;
                default:
                    // The status check and any other path: the server is up.
                    json = new { status = "ok" };
                    break;
            }

            byte[] body = png ?? Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(json));
            var response = context.Response;
            response.StatusCode = status;
            response.ContentType = png != null ? "image/png" : "application/json";
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }

        /// <summary>
        /// A tile with one plain building at its centre, a square of a fortieth of the tile side,
        /// so every tile has a building that can become the headquarters, and four of half that
        /// side around it, a twelfth of the tile side away, within a worker's walk; a street across
        /// it a quarter side south of the centre, running on into the tiles beside it; a park in its
        /// north-east quarter; and three heaps of rubble by the street, in the form the game's
        /// debris generator reads.
        /// </summary>
        private static object DataTile(int z, int x, int y)
        {
            double tile = 2 * HalfWorld / (1 << z);
            double centerX = (x + 0.5) * tile - HalfWorld;
            double centerY = HalfWorld - (y + 0.5) * tile;
            long id = ((long)z << 48) | ((long)x << 24) | (long)y;
            // A point at an offset from the centre, in tile sides.
            Func<double, double, object> at = (dx, dy) => new { X = centerX + dx * tile, Y = centerY + dy * tile };
            Func<double, double, double, object[]> square = (dx, dy, half) => new[] { (-1, -1), (1, -1), (1, 1), (-1, 1), (-1, -1) }
                .Select(corner => at(dx + corner.Item1 * half, dy + corner.Item2 * half)).ToArray();
            var tags = new Dictionary<string, string> { { "building", "yes" }, { "building:levels", Levels.ToString() } };
            var buildings = new[] { new { id, tags, geometry = Geometry(square(0, 0, 1.0 / 80)) } }
                .Concat(new[] { (1, 0), (0, 1), (-1, 0), (0, -1) }.Select((d, i) => new
                {
                    id = id | (6L + i) << 53, tags, geometry = Geometry(square(d.Item1 / 12.0, d.Item2 / 12.0, 1.0 / 160))
                }));
            var road = new
            {
                id = id | 1L << 53,
                tags = new Dictionary<string, string> { { "highway", "residential" } },
                geometry = Geometry(new[] { at(-0.5, -0.25), at(0.5, -0.25) })
            };
            var park = new { id = id | 2L << 53, tags = new Dictionary<string, string> { { "leisure", "park" } }, geometry = Geometry(square(0.25, 0.25, 0.125)) };
            var rubble = Enumerable.Range(0, 3).Select(i => new
            {
                id = id | (3L + i) << 53,
                tags = new Dictionary<string, string> { { "debris", "yes" }, { "rotation", (i * 120).ToString() }, { "scale", "1" } },
                point = at(-0.25 + i * 0.1, -0.2)
            });
            return new
            {
                tile = new { Tx = x, Ty = y, Zoom = z },
                points = rubble, ways = new object[0], areas = new[] { park }, buildings, roads = new[] { road }
            };
        }

        private static object Geometry(object[] points)
        {
            return new[] { new { polygon = new { points }, holes = new object[0] } };
        }

        /// <summary>The side of a tile's building in metres on the ground.</summary>
        private static double BuildingSide(int z, int y)
        {
            double tile = 2 * HalfWorld / (1 << z);
            double lat = Math.Atan(Math.Sinh(Math.PI * (1 - 2 * (y + 0.5) / (1 << z))));
            return tile / 40 * Math.Cos(lat);
        }

        private static object Biome(double lat)
        {
            // Months from January: winter, spring, summer and autumn of the northern hemisphere,
            // shifted by half a year in the southern one.
            string[] seasons = { "Winter", "Winter", "Spring", "Spring", "Spring", "Summer", "Summer", "Summer", "Autumn", "Autumn", "Autumn", "Winter" };
            string[] months = { "january", "february", "march", "april", "may", "june", "july", "august", "september", "october", "november", "december" };
            var monthlySeasons = new Dictionary<string, string>();
            for (int i = 0; i < 12; i++)
            {
                monthlySeasons[months[i]] = seasons[lat < 0 ? (i + 6) % 12 : i];
            }

            return new
            {
                name = "default", region = lat < 0 ? "south" : "north", namesFile = "", grassDensityModifier = 1f,
                facesDistribution = new { europeanFacesFraction = 0f, asianFacesFraction = 0f, africanFacesFraction = 0f },
                monthlySeasons,
                animalsDistribution = new { moose = 0f, bear = 0f, boar = 0f, birds = 0f, deer = 0f },
                detachedBuildingFacadeDistribution = new object[0], resourcesInBuildings = new object[0]
            };
        }

        private static object Day(double lat, int day)
        {
            // Mean 27 °C at the equator falling 0.36 °C a degree of latitude, with a yearly swing of
            // 0.2 °C a degree, coldest in mid-January in the north and mid-July in the south.
            double swing = 0.2 * Math.Abs(lat) * Math.Cos(2 * Math.PI * (day - 15) / 365) * (lat < 0 ? 1 : -1);
            float temperature = (float)(27 - 0.36 * Math.Abs(lat) + swing);
            // A dry calm day sends its hourly temperatures only: no clouds, rain or wind are given.
            return new { Temperature = Enumerable.Repeat(temperature, 24) };
        }

        private static double Number(string text)
        {
            return double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double value) ? value : 0;
        }
    }
}
