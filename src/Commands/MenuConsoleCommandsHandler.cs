/*
 * Console commands for the menu scene, which start games on chosen map tiles, change debug flags
 * and pre-download tile data. The component registers its own commands on Awake and unregisters
 * them on OnDestroy. Inject stores its dependencies in static fields so the static helpers can use
 * them, which means an instance must have been injected before any static call. Most load commands
 * turn a location into a tile coordinate and go through LoadTileWithConfiguration, which starts
 * ScenesManager.LoadGame without awaiting it. Several flag commands store the inverse of their
 * argument.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Commands.Attributes;
using DecisionPopup;
using Gameplay;
using JutsuGamesConfig;
using JutsuGamesConfig.Runtime;
using MapEssentials;
using MapOperator.Runtime.Configs.Parameters;
using MapOperator.Runtime.Configs.Tiles;
using MapOperator.Runtime.Data.Dto;
using MapOperator.Runtime.Geography;
using MapOperator.Runtime.Geography.Coordinates;
using MapOperator.Runtime.Geography.Tiles;
using MapOperator.Runtime.Geography.Units;
using MapOperator.Runtime.Providers;
using MapOperator.Runtime.Providers.Downloaders;
using MapOperator.Runtime.ResultHandlers;
using MapOperator.Runtime.Utils.Async;
using Sirenix.Utilities;
using UI;
using UI.EscMenu;
using UnityEngine;
using Utilities.Extensions;
using Zenject;
using ZenjectExtensions.Installers;
using Object = UnityEngine.Object;

namespace Commands
{
    public class MenuConsoleCommandsHandler : MonoBehaviour
    {
        /// <summary>
        /// Static and written by each injected instance, so the latest injection wins; static
        /// helpers throw if none has run.
        /// </summary>
        private static MapConfig _mapConfig;
        private static ServerConnection _serverConnection;
        private static DecisionPopupController _popup;

        [Inject] private MenuCanvas _menuCanvas;
        [Inject] private GameCustomization.GameCustomize _customize;

        [Inject]
        private void Inject(MapConfig mapConfig, ServerConnection serverConnection, DecisionPopupController popup)
        {
            _mapConfig = mapConfig;
            _serverConnection = serverConnection;
            _popup = popup;
        }

        private void Awake()
        {
            CommandsRegistrar.RegisterCommands(this);
        }

        private void OnDestroy()
        {
            CommandsRegistrar.UnregisterCommands(this);
        }

        /// <summary>
        /// Tile x and y at zoom 15 used by NewGameOnCrofton and LoadCrofton.
        /// </summary>
        public static readonly Vector2Int CroftonCoordinates = new(9404, 12519);

        /// <summary>
        /// Seed tiles that DownloadPgaTiles expands into 3×3 blocks.
        /// </summary>
        private static readonly GoogleTile[] PgaTiles = new[]
        {
            new GoogleTile(18296, 10796, 15),
            new GoogleTile(18076, 10467, 15),
            new GoogleTile(17616, 10758, 15),
            new GoogleTile(17635, 10964, 15),
            new GoogleTile(18020, 10658, 15),
            new GoogleTile(17708, 10605, 15),
            new GoogleTile(18437, 10932, 15),
            new GoogleTile(18119, 10998, 15),
            new GoogleTile(18383, 11107, 15),
            new GoogleTile(18387, 10765, 15),
            new GoogleTile(17921, 10765, 15)
        };

        public static void NewGameOnCrofton()
        {
            Vector2Int coords = CroftonCoordinates;
            LoadTileWithConfiguration(coords.x, coords.y, 15, _mapConfig.Padding, new Vector2Int());
        }

        public static void LoadTileWithConfiguration(int x, int y, int zoom, int padding, Vector2Int offset, CacheParameters cacheParameters = null, Vector2 hqPosition = default)
        {
            // The offset is added to x and y before building the coordinate, for example
            // 9404,12519 with offset (1,-1) gives 9405,12518. The load task is not awaited and
            // only has errors wrapped, so the method returns before loading finishes.
            ScenesManager.LoadGame(new GoogleGeoTileCoordinate(x + offset.x, y + offset.y, zoom), padding, _mapConfig, cacheParameters, hqPosition)
                .WrapErrors();
        }

        [GameCommand]
        public void LoadWarsaw()
        {
            // Arguments are latitude then longitude, and zoom is left at 0, which LoadCityByLatLon
            // turns into 15.
            LoadCityByLatLon(52.23317f, 21.009556f);
        }

        [GameCommand]
        public void LoadCarcassone()
        {
            LoadCityByLatLon(43.20625f, 2.3643968f);
        }

        [GameCommand]
        public void LoadTruckScenePlace()
        {
            LoadCityByLatLon(52.23835f, 20.99619f);
        }

        [GameCommand]
        public void LoadLodz()
        {
            LoadCityByLatLon(51.77874f, 19.477287f);
        }

        [GameCommand]
        public void LoadLizbona()
        {
            LoadCityByLatLon(38.753193f, -9.143981f);
        }

        [GameCommand]
        public void LoadASP_Lodz()
        {
            LoadCityByLatLon(51.78883f, 19.483343f);
        }

        [GameCommand]
        public void LoadParis()
        {
            LoadCityByLatLon(48.858437f, 2.294481f);
        }

        [GameCommand]
        public void LoadLwow()
        {
            LoadCityByLatLon(49.83279f, 24.02441f);
        }

        [GameCommand]
        public void LoadLodzTowersShot()
        {
            LoadCityByLatLon(51.7593f, 19.480713f);
        }

        [GameCommand]
        public void LoadBarcelona()
        {
            LoadCityByLatLon(41.395298f, 2.2025218f);
        }

        [GameCommand]
        public void LoadZagrzeb()
        {
            LoadCityByLatLon(45.785847f, 16.008968f);
        }

        [GameCommand]
        public void LoadStratfordUponAvon()
        {
            LoadCityByLatLon(52.193005f, -1.7024696f);
        }

        [GameCommand]
        public void LoadFanjingShan()
        {
            LoadCityByLatLon(27.920288f, 108.69028f);
        }

        [GameCommand]
        public void LoadCrofton()
        {
            NewGameOnCrofton();
        }

        [GameCommand]
        void SetSimplificationTolerance(float tolerance)
        {
            MapConfig config = Configs.GetConfig<MapConfig>();
            // Reads the map config through Configs rather than the injected _mapConfig, and
            // changes only the buildings generator setting.
            config.mapGeneratorConfigs.GetConfig<MapOperator.Runtime.Configs.Building.BuildingsConfig>().SetSimplificationTolerance(tolerance);
        }

        [GameCommand]
        public void LoadCroftonOneTile()
        {
            // Passing false makes LoadTutorialEvents receive true. Padding 0 loads the single tile
            // without a surrounding ring.
            SetNoTutorialMode(false);
            LoadTileWithConfiguration(9405, 12519, 15, 0, Vector2Int.zero);
        }

        [GameCommand]
        public void LoadCityByLatLon(float lat, float lon, int zoom = 0)
        {
            MercatorGrid mercatorGrid = new MercatorGrid();
            GeoCoordinate cityPosition = new GeoCoordinate(new Longitude(lon), new Latitude(lat));
            // A zoom of 0 means 15. The point is converted to a Mercator tile and then to a Google
            // tile coordinate, and padding comes from paddingSize, not the Padding property the
            // other loaders use.
            GoogleGeoTileCoordinate hqTile = MercatorGrid.ConvertToGoogleTileCoordinate(mercatorGrid.LatLonToTile(cityPosition, zoom == 0 ? 15 : zoom));
            LoadTileWithConfiguration(hqTile.Tx, hqTile.Ty, hqTile.Zoom, _mapConfig.paddingSize, Vector2Int.zero);
        }

        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        public void LoadTile(int x, int y, int zoom, int paddingToOverride = -1, Vector2 offset = new())
        {
            // -1 means use the config padding. The offset is cast to int, which truncates toward
            // zero, so (1.7, -1.7) becomes (1, -1).
            LoadTileWithConfiguration(x, y, zoom, paddingToOverride == -1 ? _mapConfig.Padding : paddingToOverride, new Vector2Int((int)offset.x, (int)offset.y));
        }

        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        public void LoadTiler(int x, int y, int zoom)
        {
            // Does nothing when no TilesGridController is in the scene; otherwise it shows city
            // search and starts the grid at the tile with 15.
            TilesGridController tilesGridController = FindObjectOfType<TilesGridController>();
            if (tilesGridController)
            {
                _menuCanvas.ShowCitySearch();
                tilesGridController.Init(new GoogleGeoTileCoordinate(x, y, zoom), 15);
            }
        }

        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        public void SetMaxTileDownload(int tiles = 30)
        {
            // Writes a static cap shared by every TilesGraphicManager user; the default is 30.
            TilesGraphicManager.MaxDownloadTiles = tiles;
        }

        [GameCommand]
        public async Task DownloadPgaTiles()
        {
            // Every request shares one dispatcher and one cancellation source. All data, graphic
            // and tiler downloads are gathered as tasks and awaited together at the end.
            IRequestsDispatcher dispatcher = new RequestsDispatcher(_mapConfig.serversConfig);
            GraphicTileParameters graphicTileParameters = new(_mapConfig.mapGeneratorConfigs.GetConfig<GameOpsGraphicTileConfig>());
            GraphicTileParameters tilerGraphicsTileParameters = new(_mapConfig.tilerGraphicsConfig);
            UnityCancellationTokenSource cancellationTokenSource = new();
            TileProviderParameters tileProviderParameters = new(_mapConfig.mapGeneratorConfigs.GetConfig<DataTileProviderConfig>());

            List<Task> tasks = new();
            HashSet<GoogleTile> tilesToDownload = new();
            HashSet<GoogleTile> tilerTiles = new();
            foreach (GoogleTile pgaTile in PgaTiles)
            {
                // Each seed covers x from Tx to Tx+2 and y from Ty-2 to Ty; seed 100,50 gives x
                // 100–102 and y 48–50, which is nine tiles.
                for (int x = pgaTile.Tx; x < pgaTile.Tx + 3; x++)
                {
                    for (int y = pgaTile.Ty - 2; y < pgaTile.Ty + 1; y++)
                    {
                        var tile = new GoogleTile(x, y, pgaTile.Zoom);
                        tilesToDownload.Add(tile);

                        // Download data tile
                        var provider = new Provider<DataTile>(new DataTileResultHandler(tile, tileProviderParameters), dispatcher);
                        // A data request is added for every loop pass, so tiles shared by
                        // overlapping seeds are requested again, while the graphic and tiler sets
                        // below hold each tile once.
                        tasks.Add(provider.GetResultAsync(cancellationTokenSource.Token));

                        // Ancestors shared by neighbouring tiles collapse into the set.
                        tilerTiles.AddRange(GetTilerParents(tile));
                    }
                }
            }
            var graphicTileBuilder = new TileTextureProvider.Builder(graphicTileParameters, dispatcher);
            var tilerGraphicTileBuilder = new TileTextureProvider.Builder(tilerGraphicsTileParameters, dispatcher);

            // Download graphic tile
            foreach (GoogleTile googleTile in tilesToDownload)
            {
                tasks.Add(graphicTileBuilder.Build(googleTile).GetResultAsync(cancellationTokenSource.Token));
            }

            // Download tile for tiler
            foreach (GoogleTile googleTile in tilerTiles)
            {
                tasks.Add(tilerGraphicTileBuilder.Build(googleTile).GetResultAsync(cancellationTokenSource.Token));
            }

            // If any download faults, WhenAll throws and the log line is skipped.
            await Task.WhenAll(tasks);
            Debug.Log("Downloaded tiles");
        }

        private IEnumerable<GoogleTile> GetTilerParents(GoogleTile tile, int maxZoom = 14)
        {
            // Walks up through parents while the parent's zoom is at least maxZoom, leaving out
            // zooms 11 and 13. With the default maxZoom of 14 those exclusions never apply,
            // because only zooms of 14 or more are yielded.
            GoogleTile parent = tile.GetParent();
            while (parent.Zoom >= maxZoom)
            {
                if (parent.Zoom != 11 && parent.Zoom != 13)
                {
                    yield return parent;
                }
                parent = parent.GetParent();
            }
        }

        public static IEnumerator LoadTileCoroutine(int x, int y, int zoom, bool showLoadingScreen = false)
        {
            // Loads the menu, waits for it through the coroutine and marks the intro as skipped
            // before the tile load starts. It then polls each frame until the game has started,
            // and waits forever if it never does.
            Task loadTask = ScenesManager.LoadMenu(showLoadingScreen);
            loadTask.WrapErrors();
            yield return loadTask.AsIEnumerator();
            LoadingScreenCanvas.Instance.MarkIntroToBeSkipped();
            LoadTileWithConfiguration(x, y, zoom, _mapConfig.paddingSize, Vector2Int.zero);
            while (!GameInitializer.IsGameStarted)
            {
                yield return null;
            }
            EventsSystem.EventsSystemController eventsSystemController = Object.FindObjectOfType<EventsSystem.EventsSystemController>();
            if (eventsSystemController)
            {
                // Turns the events system off in the newly started game, when one exists.
                eventsSystemController.SetActive(false, false);
            }
        }

        [GameCommand]
        public void SetEventsSystemState(bool state = false)
        {
            // Stored inverted, so calling it with no argument writes "EventsSystemDisabled" as
            // true.
            PlayerPrefsExtension.SetBool("EventsSystemDisabled", !state);
        }

        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        public void SetNoTutorialMode(bool state)
        {
            // Inverted: true stops tutorial events from loading.
            _customize.LoadTutorialEvents(!state);
        }

        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        public void SetNoStoryMode(bool state)
        {
            // Inverted in the same way for story events.
            _customize.LoadStoryEvents(!state);
        }

        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        public void ShowTileStats()
        {
            TilesGridController tilesGridController = FindObjectOfType<TilesGridController>();
            if (tilesGridController)
            {
                tilesGridController.ShowTilesDebug(true);
            }
        }

        [GameCommand]
        public void IgnoreDayChangedAndGameStartedEvents(bool ignore = true)
        {
            // Stored as given, and defaults to true.
            PlayerPrefsExtension.SetBool("IgnoreDayChangedAndGameStartedEvents", ignore);
        }
    }
}
