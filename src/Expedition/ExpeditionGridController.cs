/*
 * Drives the expedition map view: it builds one tile grid per configured zoom level around the map
 * coordinate, scales those layers as a fractional zoom changes, moves them with the camera and
 * queues tile graphics for download. Load must run before Start, because Start spawns a 9x9 block
 * of zoom-15 tiles into the static tiles manager that Load creates. When the map raises
 * OnGenerated, the zoom limits are recomputed, stats and walkability are loaded into expedition
 * tiles, and the walkable ones go to the icon manager and tile interaction. Each LateUpdate
 * follows the camera, turns the "ZoomChange" axis into a tweened zoom that also sets camera
 * height, and on a "PrimaryAction" release restarts the tile-spawning coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Analytics;
using Core;
using Controllers;
using DG.Tweening;
using Expedition.Pathfinding;
using Gameplay.Core.Icons;
using Gameplay.Scavenge;
using Gameplay.Units;
using JetBrains.Annotations;
using MapOperator.Runtime.Configs;
using MapOperator.Runtime.Configs.Tiles;
using MapOperator.Runtime.Geography.Coordinates;
using MapOperator.Runtime.Providers.Downloaders;
using MapOperator.Runtime.TileSelector;
using MapOperator.Runtime.TileSelector.Grid;
using MapOperator.Runtime.Utils.Extensions;
using MapTiler;
using Rewired;
using UnityEngine;
using Zenject;
using Player = Rewired.Player;

namespace Expedition
{
    public class ExpeditionGridController : MonoBehaviour, ITilesController
    {
        /// <summary>
        /// Static, so other code can reach the grids without an instance; each call to Load
        /// replaces it.
        /// </summary>
        public static TilesManager ExpeditionTilesManager;

        /// <summary>
        /// Static because the static GetCurrentLayerScale reads it; Load fills it from the
        /// TileLayers component on this object.
        /// </summary>
        private static TileLayers _expeditionLayers;
        private const int PlayerId = 0;
        private Player _player;
        /// <summary>
        /// Integer part of Zoom after a zoom tween completes; a change in it triggers RefreshTiles.
        /// </summary>
        public int TileZoom { get; set; }
        /// <summary>
        /// Fractional zoom kept between minZoom and maxZoom by ZoomLayers; camera height is derived
        /// from maxZoom minus this value.
        /// </summary>
        public float Zoom { get; private set; }
        public float maxZoom;
        public float minZoom;
        /// <summary>
        /// Raised from RefreshLayersScale, so once per tween step as well as on map generation.
        /// </summary>
        public Action OnZoomChange;
        /// <summary>
        /// When true, LateUpdate still lets the layers follow the camera but ignores zoom input and
        /// PrimaryAction releases.
        /// </summary>
        public bool PauseTiler;
        public List<BasicTilerTile> ExpeditionGridTiles { get; private set; }
        [UsedImplicitly] public IReadOnlyList<ExpeditionTilerTile> AvailableExpeditionTiles => _availableExpeditionTiles;
        [UsedImplicitly] public IReadOnlyDictionary<GoogleGeoTileCoordinate, ExpeditionTilerTile> AllExpeditionTiles => _allExpeditionTiles;
        [UsedImplicitly] public IReadOnlyDictionary<GoogleGeoTileCoordinate, bool> CheckedAvailableTiles => _checkedAvailableTiles;
        public Rect ZoomInZoneRect => _zoomInZoneRect;
        

        [SerializeField] private TilerConfig config;
        [SerializeField] private ServersConfig serversConfig;
        [SerializeField] private GraphicTileConfig graphicTileConfig;

        [SerializeField] private TilerTile tilerTileTemplate;
        [SerializeField] private ExpeditionTilerTile expeditionTilerTileTemplate;
        [SerializeField] private ExpeditionTilePathfinding tilePathfinding;
        [SerializeField] private ExpeditionTilesInteraction tilesInteraction;

        [SerializeField] private Canvas canvas;
        [Inject] private SquadsController _squadsController;
        [Inject] private CoroutineRunner _coroutineRunner;
        [Inject] private ResourcesToFindProvider _resourcesToFindProvider;
        [Inject] private PlayerAffiliationProvider _playerAffiliationProvider;
        [Inject] private BillboardsPoolManager _billboardsPoolManager;
        [Inject] private BuildingsStats _buildingsStats;
        [Inject] private UI.MapIcons.ResourceIconFactory _resourceIconsFactory;
        [Inject] private ExpeditionPoiDataProvider _expeditionPoiDataProvider;
        [Inject] private ExpeditionView _expeditionView;

        private TilesGraphicManager _tileDownloader;

        private TilesFadeSystem _tilesFade;

        private Dictionary<GoogleGeoTileCoordinate, ExpeditionTilerTile> _allExpeditionTiles;
        private Dictionary<GoogleGeoTileCoordinate, bool> _checkedAvailableTiles;
        private List<ExpeditionTilerTile> _availableExpeditionTiles;
        private ExpeditionTilerMovement _movement;
        private bool _isScrolling;
        private Sequence _sequence;
        private Vector2 _resolution;
        private GoogleGeoTileCoordinate _coordinate;
        private SignalBus _signalBus;
        private MapEssentials.Map _map;
        /// <summary>
        /// Coordinates already handled by SpawnTilesInCamera, skipped on later passes; the shown
        /// code only ever adds to it.
        /// </summary>
        private readonly List<GoogleGeoTileCoordinate> _downloadedTilesTextures
            = new List<GoogleGeoTileCoordinate>();

        private Coroutine _zoomOutCoroutine;
        private Coroutine _zoomInCoroutine;
        /// <summary>
        /// Cached with config.zoomDuration so ZoomIn waits as long as the zoom tween, in real time
        /// and so unaffected by Time.timeScale.
        /// </summary>
        private WaitForSecondsRealtime _zoomWait;
        private Transform _cameraTransform;
        /// <summary>
        /// UpdateTiler compares against this to skip frames where the camera barely moved.
        /// </summary>
        private Vector3 _lastCameraPosition;
        private Rect _zoomInZoneRect;

        private RequestsDispatcher _requestsDispatcher;
        private ServerRequestnAnalyticsSender _serverRequestnAnalyticsSender;
        private Coroutine _spawnTilesCoroutine;

        private void Awake()
        {
            // ZoomLayers kills this sequence before building a new one.
            _sequence = DOTween.Sequence();
            _zoomWait = new WaitForSecondsRealtime(config.zoomDuration);

            _cameraTransform = Cameras.GameCamera.Active.transform;
            
            // Static event; OnDestroy removes the handler so a destroyed controller is not called.
            ExpeditionView.OnActiveChanged += ActiveChanged;
            _player = ReInput.players.GetPlayer(PlayerId);
            
            // Load replaces this sender with one registered on its own RequestsDispatcher.
            _serverRequestnAnalyticsSender = new ServerRequestnAnalyticsSender();
        }

        private void Start()
        {
            // Stored so Update recomputes the zoom limits only after a real resolution change.
            _resolution = new Vector2(Screen.width, Screen.height);
            SetMaxZoom();
            SetMinZoom();
            SpawnExpeditionTiles();
        }
        
        /// <summary>
        /// Either offset keeps Zoom from equalling maxZoom, so the next ZoomLayers call that clamps
        /// to maxZoom still sees a change and tweens instead of taking its early return, and
        /// LateUpdate's Zoom == maxZoom check does not block it.
        /// </summary>
        private void ActiveChanged(bool value)
        {
            if (value)
            {
                Zoom = maxZoom - 0.001f;
            }
            else
            {
                Zoom = maxZoom + 0.001f;
            }
        }

        [Inject]
        private void Inject(SignalBus signalBus)
        {
            _signalBus = signalBus;
        }

        /// <summary>
        /// Indexes only the ExpeditionTilerTile instances of the zoom-15 grid, loads each with map
        /// stats and the walkability that pathfinding already holds, then collects the walkable
        /// subset. A repeated coordinate makes Dictionary.Add throw.
        /// </summary>
        private void InitTiles()
        {
            ExpeditionGridTiles = ExpeditionTilesManager.GetTiles(15).GetTiles();
            // Only an initial capacity; the dictionary grows past it if needed.
            _allExpeditionTiles = new Dictionary<GoogleGeoTileCoordinate, ExpeditionTilerTile>(81 - ExpeditionGrid.MapSize * 2);

            foreach (var tile in ExpeditionGridTiles)
            {
                if (tile is ExpeditionTilerTile expeditionTile)
                {
                    _allExpeditionTiles.Add(tile.Coords, expeditionTile);
                    expeditionTile.Load(_map.ExpeditionTileStats[tile.Coords],
                        tilePathfinding.GetTile(tile.Coords).IsWalkable);
                }
            }

            var availableTiles = _allExpeditionTiles.Count;
            _availableExpeditionTiles = new List<ExpeditionTilerTile>(availableTiles);

            foreach (var anyTile in _allExpeditionTiles)
            {
                if (anyTile.Value.Walkable)
                {
                    _availableExpeditionTiles.Add(anyTile.Value);
                }
            }
        }

        /// <summary>
        /// Derives maxZoom from how many tiles the camera sees across at MaxCameraY compared with
        /// how many fit on screen at native pixel size: maxZoom = 15 + log2(screenView /
        /// cameraView). For example, 8 tiles fitting on screen while the camera sees 4 gives 15 + 1
        /// = 16.
        /// </summary>
        private void SetMaxZoom()
        {
            var camera = Cameras.GameCamera.Active.UnityCamera;
            var fov = camera.fieldOfView * Mathf.Deg2Rad;
            // Horizontal FOV from vertical FOV and aspect: 2·atan(tan(vfov/2)·aspect); for 60° and
            // 16:9 this is about 91°.
            var horizontalFov = 2 * Math.Atan(Mathf.Tan(fov / 2) * camera.aspect);
            var fovInDegree = Mathf.Rad2Deg * horizontalFov;

            var height = ExpeditionGrid.MaxCameraY;
            // Converting 90° minus half the horizontal FOV to radians makes height / tan(alpha)
            // equal height · tan(hfov/2), half the visible width at that height.
            var alpha = 90 - fovInDegree / 2;
            alpha = alpha * 2.0f * Math.PI / 360.0f;
            var sidePart = (float)(height / Math.Tan(alpha));
            var cameraPos = Cameras.GameCamera.Active.transform.position;
            var leftCameraBorder = cameraPos.x - sidePart;
            var cameraView = Mathf.Abs(ExpeditionGrid.WorldToGrid(cameraPos.x + sidePart) - ExpeditionGrid.WorldToGrid(leftCameraBorder)) / config.tileGraphicResolution;

            var screenView = (float) Screen.width / config.tileGraphicResolution;
            maxZoom = 15 + (float) Math.Log(screenView / cameraView, 2);
        }

        private void SetMinZoom()
        {
            // For example, a screen width of 1920 and a TileResolution of 256 give log2(1920 / 256
            // / 11) ≈ -0.55, so minZoom ≈ 14.45.
            var tileMaxZoom = (float)Math.Log((float)Screen.width / ExpeditionGrid.TileResolution / 11f, 2);
            minZoom = 15 + tileMaxZoom;
        }

        /// <summary>
        /// Creates the tiles manager, downloader, layers, fade system and movement; everything else
        /// here depends on these, so Load must precede Start and map generation.
        /// </summary>
        public void Load(MapEssentials.Map map)
        {
            _map = map;
            ExpeditionGrid.Setup(config.tileGraphicResolution, map,
                Cameras.GameCamera.Active.GameCameraParameters.MaxYDistance);
            _coordinate = MapEssentials.Map.Coordinate;
            var offsets = new List<Vector2>();

            // An empty Layers list makes Min and Max throw.
            var minZoom = config.Layers.Min(p => p.tile);
            var maxZoom = config.Layers.Max(p => p.tile);

            ExpeditionTilesManager = new TilesManager(minZoom, maxZoom);

            _requestsDispatcher = new RequestsDispatcher(serversConfig);
            _serverRequestnAnalyticsSender = new ServerRequestnAnalyticsSender();
            _serverRequestnAnalyticsSender.RegisterDispatcher(_requestsDispatcher);
            _tileDownloader = new TilesGraphicManager(_requestsDispatcher, graphicTileConfig, this, ExpeditionTilesManager);

            // Walks from the finest level to the coarsest; the tile containing the map coordinate
            // at level i is its Tx/Ty divided by 2^(Zoom − i) and truncated, e.g. Tx 1000 at zoom
            // 17 gives 250 at zoom 15.
            for (var i = maxZoom; i >= minZoom; i--)
            {
                var tx = (int) (_coordinate.Tx / Mathf.Pow(2, _coordinate.Zoom - i));
                var ty = (int) (_coordinate.Ty / Mathf.Pow(2, _coordinate.Zoom - i));

                var coordinate = new GoogleGeoTileCoordinate(tx, ty, i);

                var worldPos = new Vector2(0, 0);
                // Each finer level stored where its tile sits inside its parent; halving every
                // stored offset on each step means an offset k levels finer contributes 1/2^k.
                // With 256-pixel tiles, an odd Tx at level 17 stores (−256, 0), giving −128 at
                // level 16 and −64 at level 15.
                for (var j = 0; j < offsets.Count; j++)
                {
                    offsets[j] /= 2f;
                    worldPos += offsets[j];
                }

                // Levels that already have a grid keep it.
                if (!ExpeditionTilesManager.HaveTile(i))
                {
                    var grid = new TileGrid(config.tileGraphicResolution, config.tileGraphicResolution, worldPos,
                        coordinate.Tx, coordinate.Ty, i);
                    ExpeditionTilesManager.AddGrid(grid, i);
                    grid.ChangeVisibility(true);
                }

                // Recorded after this level's grid, so it only shifts coarser levels; odd Tx moves
                // left one tile and odd Ty moves up one tile.
                var x = -config.tileGraphicResolution * (coordinate.Tx % 2);
                var y = config.tileGraphicResolution * (coordinate.Ty % 2);
                offsets.Add(new Vector2(x, y));
            }
            

            // TileLayers must sit on this same GameObject.
            _expeditionLayers = GetComponent<TileLayers>();
            _expeditionLayers.Init(minZoom, maxZoom);
            _tilesFade = new TilesFadeSystem(_expeditionLayers, 1f, 1f);
            _movement = new ExpeditionTilerMovement(_expeditionLayers, ExpeditionTilesManager);
            _map.OnGenerated += OnMapGenerated;
        }

        private void OnDestroy()
        {
            _tileDownloader?.Cancel();

            _map.OnGenerated -= OnMapGenerated;
            ExpeditionView.OnActiveChanged -= ActiveChanged;
        }

        /// <summary>
        /// Order matters: ExpeditionGrid.Setup before SetMaxZoom, which reads MaxCameraY;
        /// LoadCheckedAvailableTiles before InitTiles, which reads walkability from pathfinding;
        /// InitTiles before the icon manager load, which uses _availableExpeditionTiles.
        /// </summary>
        private void OnMapGenerated(MapEssentials.Map map)
        {
            _resolution = new Vector2(Screen.width, Screen.height);
            ExpeditionGrid.Setup(config.tileGraphicResolution, map,
                Cameras.GameCamera.Active.GameCameraParameters.MaxYDistance);

            SetMaxZoom();
            SetMinZoom();

            Zoom = maxZoom;
            RefreshLayersScale(maxZoom);
            LoadCheckedAvailableTiles(map);
            InitTiles();
            
            _buildingsStats.Load();
            MonoBehaviourSingleton<ExpeditionPoiIconsManager>.Instance.Load(_availableExpeditionTiles);
            tilesInteraction.LoadTiles();
            _zoomInZoneRect = GetZoomInZoneRect(map);
        }
        
        /// <summary>
        /// Map bounds grown by half a tile on every side; a bound from 0 to 100 with a tile size of
        /// 10 becomes −5 to 105.
        /// </summary>
        private Rect GetZoomInZoneRect(MapEssentials.Map map)
        {
            var offset = ExpeditionGrid.TileWorldSize / 2;
            return new Rect(MapEssentials.Map.Bound.x - offset, MapEssentials.Map.Bound.y - offset,
                MapEssentials.Map.Bound.width + offset * 2, MapEssentials.Map.Bound.height + offset * 2);
        }

        private void LoadCheckedAvailableTiles(MapEssentials.Map map)
        {
            // Pathfinding and this controller share the new copy, not the map's own dictionary.
            _checkedAvailableTiles = new Dictionary<GoogleGeoTileCoordinate, bool>(map.CheckedTilesData);
            tilePathfinding.Load(_checkedAvailableTiles);
        }

        // Update is called every frame, if the MonoBehaviour is enabled.
        private void Update()
        {
            // If we need to update layers resolution
            if (_resolution.x != Screen.width || _resolution.y != Screen.height)
            {
                // Both limits depend on Screen.width and camera aspect.
                SetMaxZoom();
                SetMinZoom();
                _resolution.x = Screen.width;
                _resolution.y = Screen.height;
            }
        }

        private void LateUpdate()
        {
            // Runs before the active and pause checks, so the layers keep following the camera
            // while PauseTiler is set.
            UpdateTiler();
            if (!ExpeditionView.Active || PauseTiler)
                return;
            
            var axis = _player.GetAxis("ZoomChange");
            // A new zoom starts only when no tween is running and the camera is not moving to a
            // custom position.
            if (axis != 0 && !_isScrolling && !Cameras.GameCamera.Active.IsMovingToCustomPosition)
            {
                // At maxZoom a positive axis cannot raise Zoom, so ZoomLayers would only snap the
                // camera to the grid position; outside the zone rect, in world XZ, the input is
                // dropped.
                if (axis > 0 && Zoom == maxZoom && !_zoomInZoneRect.Contains(Cameras.GameCamera.Active.transform.position.ToVector2XZ()))
                {
                    return;
                }
            
                _isScrolling = true;
                ZoomLayers(axis * config.zoomSensitivity);
            }

            if (_player.GetButtonUp("PrimaryAction"))
            {
                RefreshTiles();
            }
        }

        /// <summary>
        /// Converts the camera position into grid units at the finest layer and moves the layers by
        /// the inverse, so the tiles track the camera.
        /// </summary>
        private void UpdateTiler()
        {
            if (!ExpeditionView.Active) return;
            // Skips frames where the camera moved 0.1 world units or less since the last update.
            if(Vector3.Distance(_lastCameraPosition, _cameraTransform.position) <= 0.1f) return;  

            var worldPosition = ExpeditionGrid.WorldPositionToGridPosition(_cameraTransform.position);
            // Scale from zoom-15 grid units to the finest layer; a MaxLayer of 17 gives 4.
            var deep = (int)Math.Pow(2, _expeditionLayers.MaxLayer - 15);
            worldPosition *= deep;
            var offset = new Vector2(0f, -ExpeditionGrid.TileResolution * deep * (ExpeditionGrid.MapSize - 1f)) - worldPosition;
            _movement.SetPosition(offset);
            _lastCameraPosition = _cameraTransform.position;
        }

        public void SetZoom(float zoom)
        {
            ZoomLayers(zoom);
        }

        /// <summary>
        /// Clamps the requested step, updates layer visibility with fades, then tweens Zoom, camera
        /// height and layer scale together; _isScrolling stays true until the tween completes.
        /// </summary>
        private void ZoomLayers(float value)
        {
            var newZoom = Mathf.Clamp(Zoom + value, minZoom, maxZoom);
            // Exact float comparison: when clamping leaves the zoom unchanged there is no tween,
            // only a camera placement, and _isScrolling is cleared so input works again.
            if (newZoom.Equals(Zoom))
            {
                var newPosition = ExpeditionGrid.GridPositionToWorldPosition(-ExpeditionTilesManager.GetMoveOffset(15)) + Vector3.up * ExpeditionGrid.ZoomToCameraY(maxZoom - newZoom);
                Cameras.GameCamera.Active.SetPosition(newPosition);
                _isScrolling = false;
                return;
            }

            // Killing the old sequence keeps two tweens from writing Zoom and the camera at once.
            _sequence?.Kill();
            _sequence = DOTween.Sequence();
            foreach (var layer in config.Layers)
            {
                // Visible when newZoom lies in (x, y]: with (15, 16), zoom 15.5 and 16 show the
                // layer, 15 does not.
                var visibility = newZoom > layer.zoomToVisibility.x && newZoom <= layer.zoomToVisibility.y;
                var grid = ExpeditionTilesManager.GetTiles(layer.tile);
                if (visibility != grid.IsVisible)
                {
                    grid.ChangeVisibility(visibility);
                    _tilesFade.FadeLayer(grid);
                }
            }

            // The tween runs on a local copy and writes Zoom each step; OnComplete then sets
            // exactly newZoom.
            var tempZoom = Zoom;

            _sequence.Append(DOTween.To(() => tempZoom, x => tempZoom = x, newZoom, config.zoomDuration)
                .OnUpdate(() =>
                {
                    var newPosition = ExpeditionGrid.GridPositionToWorldPosition(-ExpeditionTilesManager.GetMoveOffset(15))
                                      + Vector3.up * ExpeditionGrid.ZoomToCameraY(maxZoom - tempZoom);
                    Cameras.GameCamera.Active.SetPosition(newPosition);
                    Zoom = tempZoom;
                    RefreshLayersScale(tempZoom);
                }).OnComplete(() =>
                {
                    Zoom = newZoom;
                    // Truncation: a Zoom of 15.7 gives TileZoom 15, so tiles are refreshed only
                    // when the integer level changes.
                    if (TileZoom != (int) Zoom)
                    {
                        TileZoom = (int) Zoom;
                        RefreshTiles();
                    }

                    var newPosition = ExpeditionGrid.GridPositionToWorldPosition(-ExpeditionTilesManager.GetMoveOffset(15))
                                       + Vector3.up * ExpeditionGrid.ZoomToCameraY(maxZoom - Zoom);
                    Cameras.GameCamera.Active.SetPosition(newPosition);
                    _isScrolling = false;
                }));
        }

        /// <summary>
        /// Both branches equal 2^(zoom − tile): at zoom 15.5 a level-16 layer scales to about 0.707
        /// and a level-15 layer to about 1.414.
        /// </summary>
        private void RefreshLayersScale(float zoom)
        {
            foreach (var layer in config.Layers)
            {
                var scale = 1f;
                if (layer.tile >= zoom)
                {
                    scale = 1f / Mathf.Pow(2, layer.tile - zoom);
                }
                else
                {
                    scale = Mathf.Pow(2, zoom - layer.tile);
                }

                _expeditionLayers.GetLayer(layer.tile).localScale = new Vector3(scale, scale, 1);
            }

            OnZoomChange?.Invoke();
        }

        /// <summary>
        /// Stops any running pass so only one spawn coroutine works at a time.
        /// </summary>
        public void RefreshTiles()
        {
            if (_spawnTilesCoroutine != null)
            {
                StopCoroutine(_spawnTilesCoroutine);
            }
            
            _spawnTilesCoroutine = StartCoroutine(SpawnTilesInCamera());
        }

        private IEnumerator SpawnTilesInCamera()
        {
            // Layers whose inclusive zoomToGenerate range contains Zoom, handled from the lowest
            // tile level up.
            foreach (var layer in config.Layers.Where(layer => Zoom >= layer.zoomToGenerate.x && Zoom <= layer.zoomToGenerate.y).OrderBy(p => p.tile))
            {
                var grid = ExpeditionTilesManager.GetTiles(layer.tile);
                var tilesToSpawn = grid.GetTilesCoords(new Rect(0f, 0f, 1920f, 1080f),
                    layer.downloadMargin, _expeditionLayers.GetLayer(layer.tile).localScale.x);

                // Except also drops duplicate coordinates.
                tilesToSpawn = tilesToSpawn.Except(_downloadedTilesTextures).ToList();

                var count = 0;

                foreach (var tile in tilesToSpawn)
                {
                    var existTile = ExpeditionTilesManager.GetTiles(layer.tile).GetTileByCoordinates(tile) as TilerTile;
                    // Unity's bool conversion treats a destroyed tile like null, so it is spawned
                    // again.
                    if (!existTile)
                    {
                        existTile = SpawnTile(tile);
                        _tileDownloader.AddToQueue(existTile.Coords);

                        // count grows for every tile but is checked only after a new spawn, so the
                        // coroutine yields one frame at the first new tile once 30 have been
                        // handled.
                        if (count >= 30)
                        {
                            yield return null;
                            count = 0;
                        }
                    }
                    else if (existTile.rawImage.texture == null)
                    {
                        _tileDownloader.AddToQueue(existTile.Coords);
                    }

                    count++;
                }
                
                // Recorded only after the whole layer is done, so tiles of a layer cut off by
                // RefreshTiles are looked at again on the next pass.
                _downloadedTilesTextures.AddRange(tilesToSpawn);
            }
        }

        /// <summary>
        /// Spawns the 9x9 zoom-15 block around CenterTile: Tx from center−4 to center+4, Ty from
        /// center+4 down to center−4.
        /// </summary>
        private void SpawnExpeditionTiles()
        {
            var startTileCoordinate = new GoogleGeoTileCoordinate(
                ExpeditionGrid.CenterTile.Tx - 4,
                ExpeditionGrid.CenterTile.Ty + 4,
                15);
            for (var x = 0; x < 9; x++)
            {
                for (var y = 0; y < 9; y++)
                {
                    var coordinate = new GoogleGeoTileCoordinate(startTileCoordinate.Tx + x, startTileCoordinate.Ty - y, 15);
                    SpawnTile(coordinate);
                }
            }
        }

        private TilerTile SpawnTile(GoogleGeoTileCoordinate coordinate)
        {
            // Tile world position minus the grid's move offset places the tile in the move layer's
            // local space.
            var pivot =
                ExpeditionTilesManager.GetTiles(coordinate.Zoom).GetTileWorldPosition(coordinate.Tx, coordinate.Ty) -
                ExpeditionTilesManager.GetTiles(coordinate.Zoom).GetMoveOffset();

            var tilePrefab = ExpeditionGrid.IsInExpeditionRange(coordinate) ? expeditionTilerTileTemplate : tilerTileTemplate;

            var tile = Instantiate(tilePrefab, _expeditionLayers.GetMoveLayer(coordinate.Zoom));

            if (tile is ExpeditionTilerTile expeditionTile)
            {
                expeditionTile.Init(new Vector2(config.tileGraphicResolution, config.tileGraphicResolution),
                    pivot, coordinate, _signalBus, _squadsController, _coroutineRunner, _resourcesToFindProvider,
                    _playerAffiliationProvider, _billboardsPoolManager, _resourceIconsFactory, _expeditionPoiDataProvider);
            }
            else
            {
                tile.Init(new Vector2(config.tileGraphicResolution, config.tileGraphicResolution),
                    pivot, coordinate);
            }
            
            // Registering in the grid lets GetTileByCoordinates find the tile, so later passes do
            // not spawn it twice.
            ExpeditionTilesManager.GetTiles(coordinate.Zoom).AddTile(tile);
            return tile;
        }

        public Vector2Int GetCurrentTileCoordinatesUnderMouse(int zoom)
        {
            // Maps the mouse into this RectTransform's local space through the canvas camera, then
            // to tile coordinates at the given zoom, corrected by that layer's scale.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(transform as RectTransform,
                Input.mousePosition, canvas.worldCamera,
                out var position);
            var currentZoomGrid = ExpeditionTilesManager.GetTiles(zoom);
            var layerScale = GetCurrentLayerScale(zoom);
            return currentZoomGrid.GetTileCoordinates(position.x, position.y, layerScale);
        }
        
        public Vector2Int GetCenterTileCoordinate(int zoom)
        {
            var currentZoomGrid = ExpeditionTilesManager.GetTiles(zoom);
            var layerScale = GetCurrentLayerScale(zoom);
            // Samples the point half a tile right and half a tile down from the local origin.
            return currentZoomGrid.GetTileCoordinates(ExpeditionGrid.TileResolution / 2f, -ExpeditionGrid.TileResolution / 2f, layerScale);
        }

        public static float GetCurrentLayerScale(int zoom)
        {
            // Needs Load to have run; x is used because RefreshLayersScale sets x and y to the
            // same scale.
            return _expeditionLayers.GetLayer(zoom).localScale.x;
        }
        
        public void SetExpeditionState(bool state)
        {
            if (state)
            {
                RunZoomOutToExpeditionView();
            }
            else
            {
                RunZoomInToExpeditionView();
            }
        }


        /// <summary>
        /// Restarting stops the previous zoom-in, so its actionOnEnd never runs.
        /// </summary>
        public void RunZoomInToExpeditionView(Action actionOnEnd = null)
        {
            if(_zoomInCoroutine != null)
                StopCoroutine(_zoomInCoroutine);
            _zoomInCoroutine = StartCoroutine(ZoomInAndNotify(actionOnEnd));
        }

        private IEnumerator ZoomInAndNotify(Action actionOnEnd)
        {
            yield return ZoomIn();
            actionOnEnd?.Invoke();
        }

        private IEnumerator ZoomIn()
        {
            // 100 is clamped to maxZoom, so this tweens to the upper limit, e.g. from 15.3 to a
            // maxZoom of 16.2.
            SetZoom(100);
            yield return _zoomWait;
            _expeditionView.CloseExpeditionView();
        }

        public void RunZoomOutToExpeditionView(Action actionOnEnd = null)
        {
            if(_zoomOutCoroutine != null)
                StopCoroutine(_zoomOutCoroutine);
            _zoomOutCoroutine = StartCoroutine(ZoomOut(actionOnEnd));
        }

        /// <summary>
        /// Lerps camera height from its current zoom to MaxCameraY over 0.2 s of scaled time,
        /// keeping X and Z; the final SetPosition lands exactly on endY, because the last loop step
        /// stops short of t = 1.
        /// </summary>
        private IEnumerator ZoomOut(Action actionOnEnd)
        {
            float duration = 0.2f; 
            float startY = Cameras.GameCamera.Active.Zoom; 
            float endY = ExpeditionGrid.MaxCameraY;
            float elapsedTime = 0f;
            Vector3 cameraPos = Cameras.GameCamera.Active.transform.position;

            while (elapsedTime < duration)
            {
                Cameras.GameCamera.Active.SetPosition(new Vector3(cameraPos.x, Mathf.Lerp(startY, endY, elapsedTime / duration), cameraPos.z));
                elapsedTime += Time.deltaTime;
                yield return null;
            }

            Cameras.GameCamera.Active.SetPosition(new Vector3(cameraPos.x, endY, cameraPos.z));
            _expeditionView.OpenExpeditionView();

            // The fade wait happens only when there is a callback to run after it.
            if(actionOnEnd != null) {
                yield return _expeditionView.FadeWait;
                actionOnEnd.Invoke();
            }
        }
    }
}
