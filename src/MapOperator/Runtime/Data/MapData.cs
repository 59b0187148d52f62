/*
 * Keeps every loaded object in one id dictionary and in a typed list per kind, and makes every
 * change under one lock. Load downloads tiles concurrently and merges each one through AddTile,
 * LoadFromFile reads the first save file that exists, and Save serializes a copy of the lists. Add
 * gives a fresh negative id to an object whose id is 0, or whose id is already held by another
 * instance. _nextId is kept below every id seen, so ids made here don't collide with loaded ones.
 * ListOf picks the typed list and checks subclasses before their bases.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MapOperator.Runtime.Configs.Parameters;
using MapOperator.Runtime.Configs.Tiles;
using MapOperator.Runtime.Data.Dto;
using MapOperator.Runtime.Geography.Tiles;
using MapOperator.Runtime.Providers;
using MapOperator.Runtime.Providers.Downloaders;
using MapOperator.Runtime.Providers.Settings;
using MapOperator.Runtime.ResultHandlers;
using MapOperator.Runtime.Serializers;

namespace MapOperator.Runtime.Data
{
    /// <summary>
    /// The OpenStreetMap objects of a map, downloaded per tile or read from a save, indexed by id.
    /// Objects added by the game get new negative ids.
    /// </summary>
    public class MapData : IServerUser
    {
        /// <summary>
        /// The key that the cache parameters use to build the save file paths.
        /// </summary>
        private const string FileKey = "mapdata";

        private readonly RequestsDispatcher _requestsDispatcher;
        private readonly Dictionary<long, OsmObject> _objects = new Dictionary<long, OsmObject>();
        private readonly List<OsmPoint> _points = new List<OsmPoint>();
        private readonly List<OsmWay> _ways = new List<OsmWay>();
        private readonly List<OsmArea> _areas = new List<OsmArea>();
        private readonly List<OsmBuilding> _buildings = new List<OsmBuilding>();
        private readonly List<OsmRoad> _roads = new List<OsmRoad>();
        /// <summary>
        /// Guards _objects, the five lists and _nextId; Add re-enters it from AddTile, which C#
        /// locks allow.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// The next candidate id for objects made by the game; it starts at -1 and only ever goes
        /// down.
        /// </summary>
        private long _nextId = -1;

        public TileGrid TileGrid { get; private set; }
        public IReadOnlyList<OsmPoint> Points => _points;
        public IReadOnlyList<OsmWay> Ways => _ways;
        public IReadOnlyList<OsmArea> Areas => _areas;
        public IReadOnlyList<OsmBuilding> Buildings => _buildings;
        public IReadOnlyList<OsmRoad> Roads => _roads;
        public int Count => _objects.Count;

        public MapData(RequestsDispatcher requestsDispatcher)
        {
            _requestsDispatcher = requestsDispatcher;
        }

        /// <summary>
        /// Timing and cache statistics of the last Load; set only after every tile has finished.
        /// </summary>
        public ServerUserData ServerUserData { get; private set; }

        /// <summary>
        /// Downloads the data tiles of the grid (with its border when asked) and reports the
        /// fraction of tiles done.
        /// </summary>
        public async Task Load(TileGrid tileGrid, TileProviderConfig config, CancellationToken token, bool withBorder = true, Action<float> onProgress = null)
        {
            // Stored before any download starts, so the grid is set even when a tile fails.
            TileGrid = tileGrid;
            var parameters = new TileProviderParameters(config);
            var dispatcher = new DataRequestsDispatcher(_requestsDispatcher);
            // With withBorder false, tiles the grid marks as border are left out.
            var tiles = tileGrid.Where(tile => withBorder || !tileGrid.IsBorder(tile)).Select(tile => tile.GoogleTile).ToList();
            int done = 0;
            int fromCache = 0;
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            // Reports 0 first, so listeners see the start before any tile finishes.
            onProgress?.Invoke(0f);
            // Every tile's request starts at once. A failed tile throws an IOException that wraps
            // the provider's exception, and the await on WhenAll rethrows it after tiles that
            // already succeeded have been merged.
            var tasks = tiles.Select(async tile =>
            {
                var provider = new Provider<DataTile>(new DataTileResultHandler(tile, parameters), dispatcher);
                var result = await provider.GetResultAsync(token);
                if (result.Exception != null)
                {
                    throw new IOException($"Map data of tile {tile} could not be loaded", result.Exception);
                }

                if (result.FromCache)
                {
                    Interlocked.Increment(ref fromCache);
                }

                // AddTile takes the lock, so concurrent tasks merge one tile at a time.
                AddTile(result.Data);
                // The shared counter makes each report distinct: with 4 tiles the values are 0.25,
                // 0.5, 0.75 and 1, raised on whichever thread finished the tile.
                onProgress?.Invoke((float)Interlocked.Increment(ref done) / tiles.Count);
            });
            await Task.WhenAll(tasks);
            ServerUserData = new ServerUserData(stopwatch.Elapsed, tiles.Count, fromCache);
        }

        public async Task LoadFromFile(TileGrid tileGrid, CacheParameters cacheParameters, SerializerType serializerType, CancellationToken token)
        {
            TileGrid = tileGrid;
            // Paths are tried in order, and only the first one that exists is read.
            foreach (var path in cacheParameters.EnumerateFilePaths(FileKey))
            {
                if (File.Exists(path))
                {
                    var bytes = await File.ReadAllBytesAsync(path, token);
                    // The saved objects are merged into whatever is already loaded, using the same
                    // rules as a downloaded tile.
                    AddTile(MapDataSerializer.Deserialize(bytes));
                    return;
                }
            }

            // Thrown when no candidate path exists; the reported name comes from GetFileName.
            throw new FileNotFoundException("No map data file", cacheParameters.GetFileName(FileKey));
        }

        /// <summary>
        /// Writes all objects to the first cache directory that accepts the file.
        /// </summary>
        public async Task<bool> Save(CacheParameters cacheParameters, SerializerType serializerType, CancellationToken token)
        {
            byte[] bytes;
            // Serializes a snapshot under the lock; the file write happens outside it, so other
            // threads aren't blocked during IO.
            lock (_lock)
            {
                bytes = MapDataSerializer.Serialize(ToDataTile(), serializerType);
            }

            cacheParameters.ValidateDirectories();
            foreach (var path in cacheParameters.EnumerateFilePaths(FileKey))
            {
                // IO and access errors move on to the next path; other exceptions, such as
                // cancellation, leave the method.
                try
                {
                    await File.WriteAllBytesAsync(path, bytes, token);
                    return true;
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }

            // False means no path accepted the file.
            return false;
        }

        public void Add(OsmObject osmObject)
        {
            lock (_lock)
            {
                // The object passed in is changed in place: if its id is 0 or another instance
                // holds it, it gets a new negative id from NextId.
                if (osmObject.OsmId == 0 || _objects.ContainsKey(osmObject.OsmId) && !ReferenceEquals(_objects[osmObject.OsmId], osmObject))
                {
                    osmObject.OsmId = NextId();
                }

                // Reached with a stored id only when this same instance is already stored, so
                // adding it again does nothing.
                if (_objects.ContainsKey(osmObject.OsmId))
                {
                    return;
                }

                _objects[osmObject.OsmId] = osmObject;
                // Keeps new ids below all stored ones: adding id -5 moves _nextId to -6, while a
                // positive id leaves it at its current value.
                _nextId = Math.Min(_nextId, osmObject.OsmId - 1);
                // ListOf returns null for other OsmObject types; such objects can only be found by
                // id.
                ListOf(osmObject)?.Add(osmObject);
            }
        }

        /// <summary>
        /// False when the id is missing or the stored object is not a T, for example
        /// TryGet&lt;OsmRoad&gt; with a building's id.
        /// </summary>
        public bool TryGet<T>(long id, out T value) where T : OsmObject
        {
            lock (_lock)
            {
                if (_objects.TryGetValue(id, out var found) && found is T typed)
                {
                    value = typed;
                    return true;
                }
            }

            value = null;
            return false;
        }

        /// <summary>
        /// Removes only when the stored object is a T. The freed negative id is not handed out
        /// again, because _nextId never goes back up.
        /// </summary>
        public bool Remove<T>(long id) where T : OsmObject
        {
            lock (_lock)
            {
                if (!_objects.TryGetValue(id, out var found) || found is not T)
                {
                    return false;
                }

                _objects.Remove(id);
                ListOf(found)?.Remove(found);
                return true;
            }
        }

        /// <summary>
        /// Removes only this exact instance; a different object stored under the same id is left in
        /// place.
        /// </summary>
        public bool Remove(OsmObject osmObject)
        {
            lock (_lock)
            {
                if (osmObject == null || !_objects.TryGetValue(osmObject.OsmId, out var found) || !ReferenceEquals(found, osmObject))
                {
                    return false;
                }

                _objects.Remove(osmObject.OsmId);
                ListOf(found)?.Remove(found);
                return true;
            }
        }

        /// <summary>
        /// Returns a copy, so callers can enumerate it after the lock is released.
        /// </summary>
        public IEnumerable<OsmObject> AllObjects()
        {
            lock (_lock)
            {
                return _objects.Values.ToList();
            }
        }

        /// <summary>
        /// A null tile is ignored.
        /// </summary>
        private void AddTile(DataTile tile)
        {
            if (tile == null)
            {
                return;
            }

            lock (_lock)
            {
                // Items whose id is already stored are skipped before Add, so an object that
                // appears on several tiles is kept once instead of being stored again under a new
                // id.
                foreach (var item in tile.Points.Cast<OsmObject>().Concat(tile.Buildings).Concat(tile.Roads).Concat(tile.Areas).Concat(tile.Ways))
                {
                    // Items with id 0 still go to Add, which gives them a new negative id.
                    if (item != null && (item.OsmId == 0 || !_objects.ContainsKey(item.OsmId)))
                    {
                        Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// The caller must hold the lock. Taken ids are stepped over: with -1 and -2 stored and
        /// _nextId at -1, it returns -3 and leaves _nextId at -4.
        /// </summary>
        private long NextId()
        {
            while (_objects.ContainsKey(_nextId))
            {
                _nextId--;
            }

            return _nextId--;
        }

        /// <summary>
        /// OsmBuilding derives from OsmArea, and OsmArea and OsmRoad derive from OsmWay, so the
        /// specific cases must come first or buildings would land in the areas list.
        /// </summary>
        private System.Collections.IList ListOf(OsmObject osmObject)
        {
            switch (osmObject)
            {
                case OsmPoint _:
                    return _points;
                case OsmBuilding _:
                    return _buildings;
                case OsmRoad _:
                    return _roads;
                case OsmArea _:
                    return _areas;
                case OsmWay _:
                    return _ways;
                default:
                    return null;
            }
        }

        /// <summary>
        /// The caller must hold the lock; copying the lists gives the serializer contents that
        /// can't change while it runs.
        /// </summary>
        private DataTile ToDataTile()
        {
            return new DataTile
            {
                Points = new List<OsmPoint>(_points),
                Ways = new List<OsmWay>(_ways),
                Areas = new List<OsmArea>(_areas),
                Buildings = new List<OsmBuilding>(_buildings),
                Roads = new List<OsmRoad>(_roads)
            };
        }
    }
}
