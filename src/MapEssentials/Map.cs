/*
 * Holds the state of one playable map and drives its creation. The static SetData call stores the
 * tile coordinate, size, optional save cache and HQ position, and the constructor reads them to
 * build the tile grid, the Web Mercator mapper, the bounds and the list of zone tiles. Generate
 * then loads map data either from a save file or from servers. It builds a chain of generators,
 * runs it while reporting progress to the loading screen, and collects weather and tile
 * statistics. LoadStarted, OnLoaded and OnGenerated fire in that order along this path.
 * Coordinate, Bound, RawBound and MetricUnits are static, so the most recently constructed map
 * sets them for all code.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Analytics;
using GameCustomization;
using Gameplay.Buildings;
using Gameplay.Rebuilding.Walls;
using Language;
using MapEssentials.Extensions;
using MapEssentials.Generators;
using MapEssentials.MapObjects.Modifiers;
using MapEssentials.Providers;
using Newtonsoft.Json.Linq;
using MapOperator.Runtime.Configs.Building;
using MapOperator.Runtime.Configs.Parameters;
using MapOperator.Runtime.Configs.Tiles;
using MapOperator.Runtime.Data;
using MapOperator.Runtime.Data.Dto;
using MapOperator.Runtime.Geography;
using MapOperator.Runtime.Geography.Coordinates;
using Coordinates = MapOperator.Runtime.Geography.Coordinates;
using MapOperator.Runtime.Geography.PositionMappers;
using MapOperator.Runtime.Geography.Tiles;
using MapOperator.Runtime.Generators;
using MapOperator.Runtime.Generators.Buildings;
using MapOperator.Runtime.Generators.Elevation;
using MapOperator.Runtime.Generators.Entrances;
using MapOperator.Runtime.Generators.GraphicTiles;
using MapOperator.Runtime.Generators.Interfaces;
using MapOperator.Runtime.Generators.Navigation;
using MapOperator.Runtime.Generators.RoofElements;
using MapOperator.Runtime.Generators.Runners;
using MapOperator.Runtime.Generators.TileStats;
using MapOperator.Runtime.Generators.Terrains;
using MapOperator.Runtime.Generators.Trees;
using MapOperator.Runtime.Generators.TrashContainer;
using MapOperator.Runtime.Generators.Vehicles;
using MapOperator.Runtime.Generators.Waters;
using MapOperator.Runtime.Generators.Weather;
using MapOperator.Runtime.Loaders;
using MapOperator.Runtime.Providers;
using MapOperator.Runtime.Providers.Poi;
using MapOperator.Runtime.Serializers;
using MapOperator.Runtime.Providers.Downloaders;
using MapOperator.Runtime.Utils.Async;
using MapOperator.Runtime.Utils.Extensions;
using MapOperator.Runtime.Utils.Metrics;
using ScriptableObjectScripts.Containers;
using Serialization;
using Settings;
using UI;
using ZenjectExtensions.Installers;
using UnityEngine;
using Utilities;
using Utilities.BugDetector;
using Zenject;
using Cameras;
using Controllers;
using Controllers.Time;
using Controllers.Weather;

namespace MapEssentials
{
    public class Map
    {
        /// <summary>
        /// Raised at the start of GenerateMap, before any data is loaded; OnLoaded follows once
        /// data is in place, and OnGenerated only after every generator has run.
        /// </summary>
        public event Action<Map> LoadStarted;
        public event Action<Map> OnGenerated;
        public event Action<Map> OnLoaded;

        /// <summary>
        /// Count of tiles on each axis, taken from the last SetData call, or one by one when the
        /// fallback coordinate is used.
        /// </summary>
        public readonly Vector2Int Size;

        public static MapOperator.Runtime.Geography.Coordinates.GoogleGeoTileCoordinate Coordinate { get; private set; }

        /// <summary>
        /// Computed on every read by converting the static Coordinate to TMS, then to Mercator
        /// meters, then to latitude and longitude, so it is only meaningful after a Map has been
        /// constructed.
        /// </summary>
        public static GeoCoordinate GeoCoordinate
        {
            get { return MercatorGrid.MetersToLatLon(MercatorGrid.TmsToMeters(Coordinate.ConvertToTileMapSystemCoordinate())); }
        }

        public string CityName { get; private set; }

        public MapData Data { get; private set; }
        public bool Generated { get; private set; }
        public bool IsSuggested { get; private set; }

        public TileGrid TileGrid { get; }
        public Dictionary<UnityTile, TileStats> TileStats { get; private set; }
        public Dictionary<Coordinates.GoogleGeoTileCoordinate, TileStats> ExpeditionTileStats { get; private set; }

        public IReadOnlyDictionary<Coordinates.GoogleGeoTileCoordinate, bool> CheckedTilesData => _checkedTilesData;
        public WebMercatorMapper Mapper { get; }
        public float TileSize { get; }
        public Rect BoundExtend { get; }

        /// <summary>
        /// Bound comes from MapBoundProvider, while RawBound and BoundExtend are read straight from
        /// the tile grid with the border flag false and true respectively.
        /// </summary>
        public static Rect Bound { get; private set; }
        public static Rect RawBound { get; private set; }

        public MapOperator.Runtime.Generators.Weather.Weather WeatherData { get; private set; }

        /// <summary>
        /// One entry per tile in the playable area, in the order the constructor's nested loop adds
        /// them.
        /// </summary>
        public IReadOnlyList<Vector2Int> ZoneCoords => _zoneCoords;

        [Inject]
        private readonly MapConfig _config;

        [Inject] private WeatherConfig _weatherConfig;
        [Inject] private BuildingsController _buildingsController;
        [Inject] private WallConstructor _wallConstructor;
        [Inject] private GameplayPoiContainer _poiContainer;
        [Inject] private SugestedMapContainer _suggestedMapContainer;
        [Inject] private GameCustomize _gameCustomize;
        [Inject] private DebrisGeneratorData _debrisGeneratorData;
        [Inject] private BiomesController _biomesController;
        [Inject] BuildingStyle _buildingStyle;
        [Inject] private Gameplay.ObjectOnMap.Initializers.MapObjectsInitializer _mapObjectsInitializer;
        [Inject] private BugDetector _bugDetector;
        [Inject] private IslandAreaChecker _islandAreaChecker;
        [Inject] private DownloadAnalyticsSender _downloadAnalyticsSender;
        /// <summary>
        /// Zenject calls this method during injection; from then on every RemoveOsmObjectSignal
        /// deletes the matching object from Data.
        /// </summary>
        [Inject] private void Inject(SignalBus signalBus)
        {
            signalBus.Subscribe<RemoveOsmObjectSignal>(RemoveOsmObject);
        }

        private bool StreetlightsCanBeGenerated => _config.streetlights;
        private bool TreesCanBeGenerated => _config.trees;
        private bool VehiclesCanBeGenerated => _config.vehicles;

        /// <summary>
        /// Static, so ConvertKphToUps uses the units of whichever map was constructed last.
        /// </summary>
        public static MetricUnits MetricUnits;

        /// <summary>
        /// Filled in GenerateMap, either from the save or as a copy of the island checker's result,
        /// and exposed read-only through CheckedTilesData.
        /// </summary>
        private Dictionary<Coordinates.GoogleGeoTileCoordinate, bool> _checkedTilesData;

        /// <summary>
        /// Reused by GetGeoCoordinates, which clears it at the start of every call.
        /// </summary>
        private StringBuilder _stringBuilder;

        /// <summary>
        /// Share of the loading bar given to data download when no save is used; generation fills
        /// the remaining 0.95.
        /// </summary>
        public const float MapLoadingProgressPart = 0.05f;
        private const string LatitudeTranslationKey = "Code.infoPanels_footer_latitude";
        private const string LongitudeTranslationKey = "Code.infoPanels_footer_longitude";

        public SugestedMapContainer.EarthlyPlace SuggestedPlace { get; private set; }

        public static bool LoadedFromSave { get; private set; }

        /// <summary>
        /// A zoom of 0 here means SetData has not been called, and the constructor treats that as a
        /// request for its fallback tile.
        /// </summary>
        private static MapOperator.Runtime.Geography.Coordinates.GoogleGeoTileCoordinate _coordinateToLoad; // next map
        private static Vector2Int _sizeToLoad; // next map
        private static CacheParameters _cacheParameters;

        /// <summary>
        /// A zero vector means no HQ position was given, and GetLatLonHq returns null in that case.
        /// </summary>
        private static Vector2 _hqPosition;

        private readonly IMapBoundProvider _mapBoundProvider;

        private ServerRequestnAnalyticsSender _serverRequestnAnalyticsSender;

        private readonly List<Vector2Int> _zoneCoords;

        /// <summary>
        /// Must be called before the Map is constructed, because the constructor copies these
        /// statics into the instance and the static Coordinate.
        /// </summary>
        public static void SetData(Coordinates.GoogleGeoTileCoordinate coordinate, Vector2Int size, CacheParameters cacheParameters, Vector2 hqPosition)
        {
            _coordinateToLoad = coordinate;
            _sizeToLoad = size;
            _cacheParameters = cacheParameters;
            _hqPosition = hqPosition;
        }

        /// <summary>
        /// Builds all of the geometry the generators need, but loads no data; Data stays unset
        /// until GenerateMap runs.
        /// </summary>
        private Map(MapConfig mapConfig)
        {
            // Without prior SetData data, the loading screen is shown with its intro skipped, and
            // a fixed tile at zoom 15 with a one-by-one size and no cache is loaded instead.
            if(_coordinateToLoad.Zoom == 0)
            {
                LoadingScreenCanvas.Instance.MarkIntroToBeSkipped();
                LoadingScreenCanvas.Instance.Show();
                SetData(new Coordinates.GoogleGeoTileCoordinate(9405, 12519, 15), Vector2Int.one, null, Vector2.zero);
            }

            _stringBuilder = new StringBuilder();
            Coordinate = _coordinateToLoad;
            Size = _sizeToLoad;

            _config = mapConfig;

            int tx = Coordinate.Tx;
            int ty = Coordinate.Ty;
            int zoom = Coordinate.Zoom;
            int borderSize = _config.borderSize;

            int sizeX = Size.x;
            int sizeY = Size.y;

            // The grid starts from the stored tile, is aligned bottom-left, and adds borderSize
            // extra tiles on each axis for the surrounding border.
            TileGrid = new TileGrid(new GoogleTile(tx, ty, zoom), new Vector2Int(sizeX, sizeY), Vector2Int.one * borderSize, TileGridAlignment.BottomLeft);

            // The mapper is anchored at the grid's starting tile, so Unity world positions are
            // measured from that tile using the configured meters per unit.
            Mapper = WebMercatorMapper.Create(TileGrid.StartingTile, _config.tileConfig.MeterPerUnit);
            RawBound = TileGrid.GetGridBound(Mapper, false);
            _mapBoundProvider = new MapBoundProvider(TileGrid, Mapper);
            Bound = _mapBoundProvider.GetBound();
            BoundExtend = TileGrid.GetGridBound(Mapper, true);
            MetricUnits = Mapper.MetricUnits;
            // Tile size in Unity units is measured at the starting tile, which matters because
            // Mercator scale varies with latitude.
            TileSize = Mapper.GetUnityTileSize(new GoogleTile(tx, ty, zoom).GetTsmCoordinate());

            _zoneCoords = new List<Vector2Int>(sizeX * sizeY);

            // X grows to the east while Y is subtracted, so for a start of (10, 20) and size 2×2
            // the list is (10,20), (10,19), (11,20), (11,19).
            for (int x = 0; x < sizeX; x++)
            {
                for (int y = 0; y < sizeY; y++)
                {
                    _zoneCoords.Add(new Vector2Int(tx + x, ty - y));
                }
            }

            _serverRequestnAnalyticsSender = new ServerRequestnAnalyticsSender();
        }

        /// <summary>
        /// Chooses the Data.Remove type argument from the signal's type field. Any value outside
        /// the five handled kinds throws ArgumentOutOfRangeException.
        /// </summary>
        private void RemoveOsmObject(RemoveOsmObjectSignal obj)
        {
            switch (obj.Type)
            {
                case OsmObjectsTypes.OsmBuilding:
                    Data.Remove<OsmBuilding>(obj.Id);
                    break;
                case OsmObjectsTypes.OsmArea:
                    Data.Remove<OsmArea>(obj.Id);
                    break;
                case OsmObjectsTypes.OsmRoad:
                    Data.Remove<OsmRoad>(obj.Id);
                    break;
                case OsmObjectsTypes.OsmWay:
                    Data.Remove<OsmWay>(obj.Id);
                    break;
                case OsmObjectsTypes.OsmPoint:
                    Data.Remove<OsmPoint>(obj.Id);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Prefers the nearest road name found by PathfindingUtils; when that is null or empty it
        /// falls back to the formatted latitude and longitude text.
        /// </summary>
        public string GetAddress(Vector3 position)
        {
            var name = PathfindingUtils.GetNearestRoadName(position);

            if (string.IsNullOrEmpty(name))
            {
                name = GetGeoCoordinates(position);
            }

            return name;
        }

        /// <summary>
        /// Builds a two-line label, with translated latitude on the first line and translated
        /// longitude on the second. Each value is shown as an absolute value to three decimals
        /// followed by a hemisphere letter.
        /// </summary>
        public string GetGeoCoordinates(Vector3 position)
        {
            _stringBuilder.Clear();
            var geoMeter = GetGeoCoordinate(position);

            _stringBuilder.Append(LEManager.Get(LatitudeTranslationKey));
            _stringBuilder.Append(": ");

            // Negative values are flipped and tagged S or W, so −33.8688 becomes "33.869 S"; zero
            // and positive values get N or E.
            if (geoMeter.Latitude.Lat < 0)
            {
                var litatudeTranslated = geoMeter.Latitude.Lat * -1;
                _stringBuilder.Append(litatudeTranslated.ToString("0.000"));
                // Only the latitude part ends with a line break, so the longitude follows on a
                // second line with no trailing newline.
                _stringBuilder.AppendLine(" S");
            }
            else
            {
                _stringBuilder.Append(geoMeter.Latitude.Lat.ToString("0.000"));
                _stringBuilder.AppendLine(" N");
            }

            _stringBuilder.Append(LEManager.Get(LongitudeTranslationKey));
            _stringBuilder.Append(": ");

            if (geoMeter.Longitude.Lon < 0)
            {
                var longitudeTranslated = geoMeter.Longitude.Lon * -1;
                _stringBuilder.Append(longitudeTranslated.ToString("0.000"));
                _stringBuilder.Append(" W");
            }
            else
            {
                _stringBuilder.Append(geoMeter.Longitude.Lon.ToString("0.000"));
                _stringBuilder.Append(" E");
            }

            return _stringBuilder.ToString();
        }

        /// <summary>
        /// Multiplying by 0.277778 turns km/h into m/s (36 km/h gives about 10 m/s), which is then
        /// scaled into world units per second by the static MetricUnits.
        /// </summary>
        public static float ConvertKphToUps(float kph)
        {
            var metersPerSecond = kph * 0.277778f;
            return MetricUnits.MeterToWorldUnits(metersPerSecond);
        }

        /// <summary>
        /// With no argument the position is the world origin, which gives the geographic coordinate
        /// of the mapper's anchor.
        /// </summary>
        public GeoCoordinate GetGeoCoordinate(Vector3 position = new())
        {
            return MercatorGrid.MetersToLatLon(Mapper.ToGeoMeterCoordinate(position));
        }

        /// <summary>
        /// Turns the stored HQ position into a world point and asks the buildings controller for
        /// the building there.
        /// </summary>
        public Building GetLatLonHq()
        {
            if (!_hqPosition.Equals(default))
            {
                // totalWidth is Bound.width plus Bound.x on both sides. For example, x = 100 and
                // width = 200 give 400, and an HQ position of (0.5, 0.5) scales to (200, 200),
                // which divided by 3 and shifted by 133.33 lands back at (200, 200).
                float totalWidth = Bound.width + Bound.x * 2;
                Vector2 tsmPoint = _hqPosition * new Vector2(totalWidth, totalWidth);
                return _buildingsController.GetBuildingByPosition(tsmPoint / 3 + new Vector2(totalWidth / 3, totalWidth / 3));
            }

            return null;
        }

        /// <summary>
        /// Public entry point for building the map. Any exception from loading or generation opens
        /// the bug detector, logs the error and sends the player back to the menu instead of
        /// propagating.
        /// </summary>
        public async Task Generate()
        {
            try
            {
                await GenerateMap(Coordinate, new UnityCancellationTokenSource());
            }
            catch (Exception e)
            {
                _bugDetector.ForceShowIfNotActive();
                e.PrintLogError();
                ScenesManager.BackToMenuCauseException();
            }
        }

        /// <summary>
        /// Runs the whole pipeline in order: load or restore map data, apply tag overrides and
        /// suggested-place lookups, then build and run the generators. Afterwards it gathers the
        /// results and marks the map as generated.
        /// </summary>
        private async Task GenerateMap(Coordinates.GoogleGeoTileCoordinate coordinate, CancellationTokenSource cts)
        {
            // A non-null cache from SetData is the only signal that this map comes from a save;
            // the flag also selects the progress formula and the generation mode later on.
            LoadedFromSave = _cacheParameters != null;
            LoadStarted?.Invoke(this);

            var requestsDispatcher = new RequestsDispatcher(_config.serversConfig);
            _serverRequestnAnalyticsSender.RegisterDispatcher(requestsDispatcher);
            Data = new MapData(requestsDispatcher);
            _downloadAnalyticsSender.RegisterServerUser(Data);

            if (LoadedFromSave)
            {
                // Restores map data from the JsonLz cache without downloading, and fills the
                // checked-tiles table from the save instead of from the island checker.
                await Data.LoadFromFile(TileGrid, _cacheParameters, SerializerType.JsonLz, cts.Token);
                _checkedTilesData = new Dictionary<Coordinates.GoogleGeoTileCoordinate, bool>();
                SaveHandler.LoadAvailableTilesData(_checkedTilesData);
                
                var saveData = SaveHandler.SaveData;
                // Buildings that the saved building controller still uses get the Important=Yes
                // tag, so they are marked on the restored data before any generator runs.
                if (saveData is { BuildingsControllerSerialized: not null })
                {
                    foreach (var buildingId in saveData.BuildingsControllerSerialized.AllUsedBuildingsId())
                    {
                        if (Data.TryGet<OsmBuilding>(buildingId, out var building))
                        {
                            building.Tags.AddOrReplace("Important", "Yes");
                        }
                    }
                }
            }
            else
            {
                // For a fresh map the download progress is reported through
                // OnMapLoadProgressUpdated, which fills only the first 5% of the loading bar.
                var loadProgress = new MapLoadProgress();
                loadProgress.OnProgressUpdated += OnMapLoadProgressUpdated;
                try
                {
                    var action = new Action<float>(loadProgress.UpdateLoadProgress);
                    await Data.Load(TileGrid, _config.mapGeneratorConfigs.GetConfig<TileProviderConfig>(), cts.Token, true, action);
                }
                catch (Exception e)
                {
                    // A failed download returns to the menu and exits early, so OnLoaded and
                    // OnGenerated are never raised and Generated stays false.
                    e.PrintLogError();
                    ScenesManager.BackToMenuCauseException();
                    return;
                }
                finally
                {
                    // The handler is detached whether the load succeeds or fails.
                    loadProgress.OnProgressUpdated -= OnMapLoadProgressUpdated;
                }

                // Takes a copy of the island checker's table rather than sharing it.
                _checkedTilesData = new Dictionary<Coordinates.GoogleGeoTileCoordinate, bool>(_islandAreaChecker.CheckedTilesData);
                loadProgress = null;
            }

            // Optional configured tag overrides are applied to both fresh and restored data before
            // any generator reads it.
            if (_config.OsmObjectTagsOverride != null)
            {
                _config.OsmObjectTagsOverride.Apply(Data);
            }

            var startingTile = Data.TileGrid.StartingTile;
            IsSuggested = _suggestedMapContainer.IsSuggested(startingTile);
            SuggestedPlace = _suggestedMapContainer.TryGetSuggestedOrClose(startingTile);

            OnLoaded?.Invoke(this);

            CityName = SaveHandler.GetCityName(this);

            // The main camera stays disabled while generators run and is turned back on only after
            // a successful run.
            GameCamera.Active.UnityCamera.enabled = false;

            // Passing !LoadedFromSave means the generators add new objects to Data only for a
            // fresh map; a restored map already holds them.
            var mapGenerator = await GetMapGenerator(Data, !LoadedFromSave, cts);
            try
            {
                var stopwatch = Stopwatch.StartNew();
                mapGenerator.OnProgressUpdated += OnMapGenerationProgressUpdated;
                await mapGenerator.GenerateAsync(cts);

                // Every generator in the chain that also talks to servers is registered with the
                // download analytics sender after the run.
                foreach (var part in mapGenerator.GeneratorChainsFactory.GetAllChainParts())
                {
                    if (part.Generator is IServerUser user)
                    {
                        _downloadAnalyticsSender.RegisterServerUser(user);
                    }
                }

                WeatherData = mapGenerator.GetResult<MapOperator.Runtime.Generators.Weather.Weather>();
                // Both tile-stat results come back as concurrent dictionaries and are copied into
                // plain dictionaries for the public properties.
                TileStats = mapGenerator.GetResult<ConcurrentDictionary<UnityTile, TileStats>>().ToDictionary(pair => pair.Key, pair => pair.Value);
                ExpeditionTileStats = mapGenerator.GetResult<ConcurrentDictionary<Coordinates.GoogleGeoTileCoordinate, TileStats>>().ToDictionary(pair => pair.Key, pair => pair.Value);

                stopwatch.Stop();
                var dictionary = new Dictionary<string, object>
                {
                    { "saveLoad", LoadedFromSave },
                    { "storyEvents", _gameCustomize.StoryEvents },
                    { "tutorialEvents", _gameCustomize.TutorialEvents },
                    { "difficulty_hordes", _gameCustomize.HordeSizeMultiplier },
                    { "difficulty_peopleMultiplier", _gameCustomize.PeopleCountMultiplier },
                    { "difficulty_res", _gameCustomize.ResourcesFoundQuantityMultiplier },
                    { "tile15_x", coordinate.Tx },
                    { "tile15_y", coordinate.Ty },
                    { "cityName", CityName },
                    { "label", $"genTime:{stopwatch.Elapsed.Seconds}"},
                    { "gameplayDay", TimeController.GetGameplayDay()}
                };
                AnalyticsHandler.Instance.Send("MAP_STARTED", dictionary);
            }
            finally
            {
                // The generator is disposed even if the run or the result lookups throw.
                mapGenerator.Dispose();
            }

            GameCamera.Active.UnityCamera.enabled = true;
            LoadingScreenCanvas.Instance.UpdateProgress(null, 0);

            // Generated is set before OnGenerated fires, so handlers see the finished state.
            Generated = true;
            OnGenerated?.Invoke(this);
        }

        /// <summary>
        /// Scales a loader's own 0–1 progress into the first 5% of the bar; for example, 0.6 gives
        /// 0.03.
        /// </summary>
        private void OnMapLoadProgressUpdated(Generator generator)
        {
            float progress = MapLoadingProgressPart * generator.Progress;
            LoadingScreenCanvas.Instance.UpdateProgress(generator, progress);
        }

        /// <summary>
        /// After a save load generation uses the whole bar. For a fresh map it is squeezed into the
        /// remaining 95%, so progress 0.5 becomes 0.95 × 0.5 + 0.05 = 0.525.
        /// </summary>
        private void OnMapGenerationProgressUpdated(Generator generator, float progress)
        {
            float calculatedProgress;

            if (LoadedFromSave)
            {
                calculatedProgress = progress;
            }
            else
            {
                calculatedProgress = 0.95f * progress + MapLoadingProgressPart;
            }

            LoadingScreenCanvas.Instance.UpdateProgress(generator, calculatedProgress);
        }

        /// <summary>
        /// Configures and assembles the generator chain; it must finish the biome load and config
        /// updates before Build is called.
        /// </summary>
        private async Task<MapGenerator> GetMapGenerator(MapData mapData, bool addObjectsToMapData, CancellationTokenSource cts)
        {
            var gameSettings = GameSettings.Instance;

            var buildingsConfig = _config.mapGeneratorConfigs.GetConfig<BuildingsConfig>();
            // The roof-element and simplification settings are written into the shared buildings
            // config before the builder reads it.
            buildingsConfig.SetRoofElementsGeneration(gameSettings.RoofElements);
            buildingsConfig.SetSimplificationTolerance(gameSettings.BuildingsSimplification);

            // These two generators read the buildings controller from static fields, so the fields
            // are set here before the chain exists.
            BuildingsNavigationCache.BuildingsController = _buildingsController;
            NavAreaLinksGenerator.BuildingsController = _buildingsController;

            var mapGeneratorBuilder = new MapGeneratorBuilder(_config.mapGeneratorConfigs, mapData, Mapper, _config.serversConfig, _poiContainer);
            // The builder creates its own requests dispatcher, which is registered for request
            // analytics alongside the one made for map data.
            _serverRequestnAnalyticsSender.RegisterDispatcher(mapGeneratorBuilder.InstantiatedTypes[typeof(RequestsDispatcher)] as RequestsDispatcher);

            // The biome is loaded for the current coordinate and may change generator configs, so
            // this runs before any generator is bound.
            await _biomesController.LoadBiomeData<SELROZOBiome>(Coordinate, cts.Token);
            _biomesController.CurrentBiome.UpdateMapConfig(_config.mapGeneratorConfigs);
            mapGeneratorBuilder.BindInstance(_buildingStyle);
            mapGeneratorBuilder.BindInstance(_mapObjectsInitializer);
            mapGeneratorBuilder.BindInstance(_mapBoundProvider);
            mapGeneratorBuilder.BindInstance(_wallConstructor);
            mapGeneratorBuilder.BindInstance(_debrisGeneratorData);
            mapGeneratorBuilder.BindInstance(_biomesController);
            // Each optional second argument passes a config or game-settings flag with that
            // generator. Walls and the invalid-wall cleanup get addObjectsToMapData, so they are
            // tied to fresh maps.
            mapGeneratorBuilder
                .BindGenerator<BuildingsGenerator>()
                .BindGenerator<PoisDataGenerator>()
                .BindGenerator<BuildingPoiCreator>()
                .BindGenerator<RoadsGraphGenerator>()
                .BindGenerator<MeshesDrawersGenerator>()
                .BindGenerator<NavigationGenerator>(_config.navMesh)
                .BindGenerator<BridgeNavMesh>(_config.navMesh)
                .BindGenerator<StreetLightGenerator>(StreetlightsCanBeGenerated)
                .BindGenerator<TreesGenerator>(TreesCanBeGenerated)
                .BindGenerator<RoofElementsGenerator>(gameSettings.RoofElements)
                .BindGenerator<TileStatsGenerator>()
                .BindGenerator<ExpeditionTilesGenerator>()
                .BindGenerator<VehiclesGenerator>(VehiclesCanBeGenerated)
                .BindGenerator<OsmPointOnOsmAreaGenerator>()
                .BindGenerator<EntrancesGenerator>(_config.entrances)
                .BindGenerator<WindowsPlaneGenerator>(_config.entrances)
                .BindGenerator<TrashContainersGenerator>(gameSettings.DecorationObjects)
                .BindGenerator<TracksGenerator>(_config.tracks)
                .BindGenerator<BarriersGenerator>(gameSettings.DecorationObjects && _config.barriers)
                .BindGenerator<PoiBannersGenerator>(_config.banners)
                .BindGenerator<PitchGenerator>()
                .BindGenerator<StreetNamesGenerator>()
                .BindGenerator<OsmPointsOnOsmWayGenerator>()
                .BindGenerator<GraveyardGenerator>(gameSettings.DecorationObjects)
                .BindGenerator<DrivewaysGenerator>(gameSettings.DecorationObjects)
                .BindGenerator<OsmPointsObjectsLoader>(_config.osmPoints)
                .BindGenerator<DecorationsGenerator>(gameSettings.DecorationObjects)
                .BindGenerator<RoadsLinesGenerator>()
                .BindGenerator<CrossingGenerator>()
                .BindGenerator<BuildingsNavigationCache>()
                .BindGenerator<OsmWallsGenerator>(addObjectsToMapData)
                .BindGenerator<RemoveInvalidWallsAndOverlappingWallsBuildings>(addObjectsToMapData)
                .BindGenerator<DebrisGenerator>()
                .BindGenerator<NavAreaLinksGenerator>();

            // The weather generator is added only when the weather config does not choose
            // Disabled.
            if (_weatherConfig.weatherGenerationMethod != WeatherConfig.WeatherType.Disabled)
            {
                mapGeneratorBuilder.BindGenerator<WeatherGenerator>();
            }

            // Terrain, terrain texture and grass replace the flat graphic tiles whenever either
            // terrain option is on. With terrain on but elevation off, FlatTerrain is set to true.
            if (_config.UseTerrain || _config.UseTerrainElevation)
            {
                _config.mapGeneratorConfigs.GetConfig<ElevationConfig>().FlatTerrain = !_config.UseTerrainElevation;
                mapGeneratorBuilder.BindGenerator<TerrainGenerator>();
                mapGeneratorBuilder.BindGenerator<TerrainTextureGenerator>();
                mapGeneratorBuilder.BindGenerator<GrassGenerator>();
            }
            else
            {
                mapGeneratorBuilder.BindGenerator<GraphicTilesGenerator>();
            }

            // The offset and water mesh generators are bound only when real elevation is used.
            if (_config.UseTerrainElevation)
            {
                mapGeneratorBuilder
                    .BindGenerator<TerrainOffsetGenerator>()
                    .BindGenerator<WaterMeshGenerator>();
            }
            
            // The generation mode follows the same flag as addObjectsToMapData, so fresh maps and
            // restored saves build the chain differently.
            mapGeneratorBuilder.SetGenerationMode(addObjectsToMapData);

            return mapGeneratorBuilder.Build();
        }
    }
}
