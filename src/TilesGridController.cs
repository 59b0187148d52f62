/*
 * Runs the zoomable map-tile picker that opens over the globe, on a Mercator grid with one layer
 * for each zoom from 10 to 15. A globe click (or a direct call to Init) centres the grids on a
 * zoom-15 tile. LateUpdate then turns drag and scroll input into layer movement and tweened zoom
 * changes, and SpawnTilesInCamera keeps only the visible tiles alive. Selecting a tile runs
 * validation and an island check, which decide whether the continue button opens the customisation
 * panel or shows a popup. LoadTile starts the chosen map and discards the grids. The shared
 * _blockMovement counter pauses all input while the pointer is over the buttons or a popup or
 * panel is open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Analytics;
using DecisionPopup;
using DG.Tweening;
using Earth;
using Gameplay;
using GameCustomization;
using JutsuGamesConfig.Runtime;
using Language;
using MapOperator.Runtime.Configs;
using MapOperator.Runtime.Configs.Tiles;
using MapOperator.Runtime.Data.Dto;
using MapOperator.Runtime.Geography;
using MapOperator.Runtime.Geography.Coordinates;
using MapOperator.Runtime.Geography.Units;
using MapOperator.Runtime.Providers.Downloaders;
using MapOperator.Runtime.TileSelector;
using MapOperator.Runtime.TileSelector.Grid;
using MapOperator.Runtime.Utils.Async;
using MapSelector;
using MapTiler;
using MapTiler.TileValidation;
using MapEssentials;
using Menu.CityFinder;
using Newtonsoft.Json;
using Rewired;
using UI;
using UITools;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;
using MapConfig = MapEssentials.MapConfig;

public class TilesGridController : MonoBehaviour, ITilesController
{
    /// <summary>
    /// Set while a tiler session is open or a city lookup is pending; globe clicks are ignored
    /// while it is true.
    /// </summary>
    public bool IsActive;

    public event Action<TileValidator.ValidationCallback> TileMarkConfirmed;
    public event Action<float> OnZoomChanged; 
    public static bool ShowTilesDebugLabel { get; private set; }

    public const int MaxTileZoom = 15;
    public const int MinTileZoom = 10;

    private const int TileZoomToLeaveTiler = 5;
    private const int PlayerId = 0;

    public Vector2 TileSize { get; private set; }

    public bool Dragging { get; set; }
    public int TileZoom { get; set; }
    
    /// <summary>
    /// Block counter: pointer hover adds 1 and popups or the customise panel add MinTileZoom.
    /// Movement is allowed only while it is zero or below, so every increase needs its matching
    /// decrease.
    /// </summary>
    public int _blockMovement;
    /// <summary>
    /// Marker position returned by TilerTileMarker.Mark, paired with _lastHqCoords; LoadTile passes
    /// it on only when the loaded tile equals that tile.
    /// </summary>
    private Vector2 _lastHqPosition;
    private GoogleGeoTileCoordinate _lastHqCoords;
    
    public TilesManager TilesManager;
    
    [HideInInspector]
    public TileSelector tileSelector;
    public TileSpawner spawner;
    public TileLayers layers;

    public float Zoom { get; private set; }

    public bool TilerViewReady { get; private set; }

    public bool Movement => _blockMovement <= 0;

    public Vector3Int CurrentTileCoord => tileSelector.CurrentTileCoord;
    public string CurrentTileCountry => tileSelector.CurrentCityCountry;

    [Inject] private CitiesManager _citiesManager;
    [Inject] private DecisionPopupController _popup;
    [Inject] private ServerConnection _serverConnection;
    [Inject] public DownloadedCitiesController downloadedCities;
    [Inject] private GameCustomizeController _customizeController;
    [Inject] private TilesStatsManager _tilesStatsManager;
    [Inject] private IslandAreaChecker _islandAreaChecker;
    
    /// <summary>
    /// Readonly, so it is built in the constructor rather than in Awake.
    /// </summary>
    private readonly TilerOpacityChanger _opacityChanger;

    private TilerMovement _movement;
    private TilesFadeSystem _tilesFade;

    public Button startButton;
    public Button backButton;
    
    [SerializeField] private EventTriggerComponent backButtonTrigger;
    [SerializeField] private EventTriggerComponent highlightTilesTrigger;
    
    [SerializeField] private TileStatsGeneratorConfig statsConfig;
    [SerializeField] private TilerConfig config;
    [SerializeField] private TilerContinueGameButton continueButton;
    [SerializeField] private CanvasGroup canvasGroup;
    [SerializeField] private GraphicRaycaster raycaster;
    [SerializeField] private ServersConfig serversConfig;
    [SerializeField] private GraphicTileConfig graphicTileConfig;
    [SerializeField] private TileSelector tileSelectorPref;
    [SerializeField] private TileValidationsContainer tileValidationsData;
    [SerializeField] private Blur blurBackgroundPanel;
    [SerializeField] private Image gradient;
    [SerializeField] private RectTransform tileHQMarker;

    public TilerTile SelectedTilerTile { get; private set; }
    public TilesStatsManager TilesStatsManager => _tilesStatsManager;
    [SerializeField] private Canvas canvas;

    private const string PrologueMarkTileDescriptionTranslationKey = "Code.tileSelector.prologueMarkTile";
    private const string PrologueMarkTileSuccessfullyTranslationKey = "Code.tileSelector.prologueTileWasMarked";
    private const string ProloguePopupNotAvailableButCanBrowserLabelTranslationKey =
        "Code.cityFinder.prologuePopupNotAvailableButCanBrowserLabel";
    private const string OpenInMapEditorTranslationKey = "Code.tileSelector.OpenInMapEditor";
    private const string IslandCheckWarningKey = "Code.tileSelector.islandCheckWarning.description";

    private readonly UnityCancellationTokenSource _unityCancellationTokenSource = new UnityCancellationTokenSource();
    private ServerRequestnAnalyticsSender _serverRequestnAnalyticsSender;

    Sequence _sequence;
    PointerEventData _pointerEventData;

    private UnityCancellationTokenSource _source;
    private TileValidator _tileValidator;
    private RequestsDispatcher _requests;

    [SerializeField] private MapConfig _mapConfig;
    private TilesGraphicManager _tileDownloader;
    private Dictionary<string, object> tileParameters = new Dictionary<string, object>();
    public bool IsCurrentLocationSuggested { get; private set; } = true;

    private Player _player;
    private Coroutine _spawnTilesCoroutine;
    private TilerPlayableTilesController _playableTilesController;
    /// <summary>
    /// Result of the last island-area check; while true, the continue button shows the island
    /// warning instead of proceeding.
    /// </summary>
    private bool _shouldShowIslandWarning;
    /// <summary>
    /// Zoom-15 tile captured by LoadTile; the later async city save reads it after the ping
    /// returns.
    /// </summary>
    private GoogleGeoTileCoordinate _lastLoadedCoords;

    private Vector3 _currentCursorPos;

    /// <summary>
    /// Screen size measured in tiles, from CalculateTilerGrid; CheckTilerViewState compares the
    /// ready-tile count against their product.
    /// </summary>
    private int _tilesInWidth;
    private int _tilesInHeight;

    private float _tileGraphicWidth;

    /// <summary>
    /// True while a zoom tween runs, so LateUpdate starts no second zoom until the tween completes
    /// or is rejected.
    /// </summary>
    private bool _isScrolling;
    /// <summary>
    /// Accumulates scroll-out attempts below MinTileZoom; once it reaches TileZoomToLeaveTiler,
    /// LateUpdate closes the tiler back to the globe.
    /// </summary>
    private float _movesToGlobe;
    public SugestedMapContainer suggestedMapContainer;

    public TilesGridController()
    {
        _opacityChanger = new TilerOpacityChanger(this);
    }

    /// <summary>
    /// Creates per-instance helpers and hooks the hover events of the three UI areas so that
    /// dragging and zooming pause over them. Every subscription made here is removed in OnDestroy.
    /// </summary>
    private void Awake()
    {
        _serverRequestnAnalyticsSender = new ServerRequestnAnalyticsSender();
        _mapConfig = JutsuGamesConfig.Runtime.Configs.GetConfig<MapConfig>();
        _playableTilesController = GetComponent<TilerPlayableTilesController>();

        _sequence = DOTween.Sequence();
        _tilesFade = new TilesFadeSystem(layers, 1, 1);

        EarthManager.OnClickLatLon += EarthManager_OnClickLatLon;

        continueButton.onPointerEnter += OnPointerEnter;
        continueButton.onPointerExit += OnPointerExit;
        backButtonTrigger.OnPointerEnterAction += OnPointerEnter;
        backButtonTrigger.OnPointerExitAction += OnPointerExit;
        highlightTilesTrigger.OnPointerEnterAction += OnPointerEnter;
        highlightTilesTrigger.OnPointerExitAction += OnPointerExit;

        _player = ReInput.players.GetPlayer(PlayerId);
    }

    /// <summary>
    /// Removes the subscriptions from Awake and Start and cancels pending graphic downloads and
    /// playable-tile work. The null check covers a tiler that never ran Init.
    /// </summary>
    private void OnDestroy()
    {
        EarthManager.OnClickLatLon -= EarthManager_OnClickLatLon;
        
        continueButton.onPointerEnter -= OnPointerEnter;
        continueButton.onPointerExit -= OnPointerExit;            
        backButtonTrigger.OnPointerEnterAction -= OnPointerEnter;
        backButtonTrigger.OnPointerExitAction -= OnPointerExit;
        highlightTilesTrigger.OnPointerEnterAction -= OnPointerEnter;
        highlightTilesTrigger.OnPointerExitAction -= OnPointerExit;
        _customizeController.OnShow -= OnShowCustomizePanel;
        _customizeController.OnHide -= OnHideCustomizePanel;
        
        _tileDownloader?.Cancel();
        _playableTilesController.Cancel();
    }

    /// <summary>
    /// Exit undoes the matching enter, so the counter returns to zero once the pointer leaves the
    /// controls.
    /// </summary>
    private void OnPointerExit(PointerEventData eventData)
    {
        _blockMovement--;
    }

    private void OnPointerEnter(PointerEventData eventData)
    {
        _blockMovement++;
    }

    /// <summary>
    /// A globe click opens the tiler only when no session or lookup is already active. IsActive is
    /// raised before the async lookup so that repeated clicks are dropped.
    /// </summary>
    private void EarthManager_OnClickLatLon(float lat, float lon)
    {
        if (IsActive)
            return;
        
        IsActive = true;
        GetCitySuggestionLatLon(lat, lon);
    }

    private void ConfirmBrowserLocation(float lat, float lon)
    {
        GetCitySuggestionLatLon(lat, lon);
        CityFinderController.InputFiledFirstClick = true;
    }

    /// <summary>
    /// Converts the clicked latitude and longitude to a zoom-15 Google tile and asks for nearby
    /// cities. For an invalid tile it clears IsActive, so the next globe click is accepted again.
    /// </summary>
    private void GetCitySuggestionLatLon(float lat, float lon)
    {
        var grid = new MercatorGrid(1);

        var meters = MercatorGrid.LatLonToMeters(new GeoCoordinate(new Longitude(lon), new Latitude(lat)));
        var tileInfo = MercatorGrid.ConvertToGoogleTileCoordinate(grid.MetersToTile(meters, MaxTileZoom));

        if (TilesGraphicManager.IsTileValid(tileInfo.Tx, tileInfo.Ty, tileInfo.Zoom))
        {
            _citiesManager.GetCityDataAsync(tileInfo, (TileCitySuggestion[] suggestions) => { OnFindCitySuggestion(suggestions, lat, lon); });
        }
        else
        {
            IsActive = false;
        }
    }

    /// <summary>
    /// Moves the start point to the most populous suggested city. On equal populations the first
    /// one wins, and a null or empty array keeps the clicked position. The tiler then opens at the
    /// configured starting zoom with the selector unblocked and nothing preselected.
    /// </summary>
    private void OnFindCitySuggestion(TileCitySuggestion[] citySuggestion, float lat, float lon)
    {
        float largestPopulation = float.MinValue;
        TileCitySuggestion theLargestCity = null;
        
        if (citySuggestion != null && citySuggestion.Length > 0)
        {
            foreach (var suggestion in citySuggestion)
            {
                if (suggestion.population > largestPopulation)
                {
                    largestPopulation = suggestion.population;
                    theLargestCity = suggestion;
                }
            }
        }

        if(theLargestCity != null)
            lat = theLargestCity.lat;
        
        if(theLargestCity != null)
            lon = theLargestCity.lon;
        
        var grid = new MercatorGrid(1);
        var meters = MercatorGrid.LatLonToMeters(new GeoCoordinate(new Longitude(lon), new Latitude(lat)));
        var tileInfo = MercatorGrid.ConvertToGoogleTileCoordinate(grid.MetersToTile(meters, MaxTileZoom));
        Init(tileInfo, _mapConfig.startingZoom, false, false);
    }
    
    /// <summary>
    /// The canvas starts fully transparent and only becomes visible through the opacity changer
    /// when Init shows the tiler view.
    /// </summary>
    private void Start()
    {
        backButton.onClick.AddListener(HideTiler);
        canvasGroup.alpha = 0;
        _pointerEventData = new PointerEventData(FindObjectOfType<EventSystem>());

        Serwer.Check(JutsuGamesConfig.Runtime.Configs.GetConfig<MapConfig>().serversConfig);

        _tileValidator = new TileValidator(tileValidationsData, _tilesStatsManager);
        _source = new UnityCancellationTokenSource();
        _requests = new RequestsDispatcher(serversConfig);
        
        _customizeController.OnShow += OnShowCustomizePanel;
        _customizeController.OnHide += OnHideCustomizePanel;
    }

    /// <summary>
    /// Closes the tiler. It needs Init to have run first, because _tileDownloader is created there.
    /// Destroying the selector makes the next Init instantiate and subscribe a fresh one. Resetting
    /// _blockMovement to 0 drops any hover or popup blocks left from the closed session.
    /// </summary>
    public void HideTiler()
    {
        StopAllCoroutines();
        
        TilerViewReady = false;
        raycaster.enabled = false;
        _tileDownloader.Cancel();
        _playableTilesController.Cancel();

        if (tileSelector)
            Destroy(tileSelector.gameObject);

        _opacityChanger.HideTilerView();
        EarthManager.Instance.ResetClicker();
        _customizeController.Hide();
        
        IsActive = false;
        _blockMovement = 0;
    }

    /// <summary>
    /// Spawns any missing tiles in the 3x3 block of zoom-15 tiles around the selected tile and
    /// registers each new one for playability tracking. It then returns the centre tile, or null if
    /// that tile is not a TilerTile.
    /// </summary>
    private TilerTile GetSelectedTile()
    {
        var grid = TilesManager.GetTiles(MaxTileZoom);
        var coords = new GoogleGeoTileCoordinate();
        for (int x = -1; x <= 1; x++)
        {
            for (int y = -1; y <= 1; y++)
            {
                coords = new GoogleGeoTileCoordinate(tileSelector.CurrentTileCoord.x + x, tileSelector.CurrentTileCoord.y + y, MaxTileZoom);
         
                if (grid.GetTileByCoordinates(coords) == null)
                {
                    spawner.SpawnTile(coords);
                    _playableTilesController.Add(coords);
                }
            }
        }

        return grid.GetTileByCoordinates(new GoogleGeoTileCoordinate(tileSelector.CurrentTileCoord.x, tileSelector.CurrentTileCoord.y, MaxTileZoom)) as TilerTile;
    }


    /// <summary>
    /// Starts async validation of the selected tile and shows the continue-button tooltip until
    /// OnIslandAreaCheckDone hides it again.
    /// </summary>
    public void ValidateCurrentTile()
    {
        SelectedTilerTile = GetSelectedTile();

        if (SelectedTilerTile != null)
        {
            _tileValidator.ValidateTile(SelectedTilerTile.Coords, OnTileValidationComplete);
            continueButton.SetTooltipActiveState(true);
        }
    }

    /// <summary>
    /// The continue button is enabled only here, after the island check, so it cannot be pressed
    /// before _shouldShowIslandWarning is known.
    /// </summary>
    private void OnIslandAreaCheckDone(bool result)
    {
        _shouldShowIslandWarning = result;
        ActiveStartButton(true);
        continueButton.SetTooltipActiveState(false);
    }
    
    /// <summary>
    /// Blocks input by MinTileZoom while the popup is open; OnIslandWarningClose removes the same
    /// amount and clears the flag, so the next continue press proceeds normally.
    /// </summary>
    private void ShowIslandAreaWarning()
    {
        _blockMovement += MinTileZoom;
        
        _popup.Show(LEManager.Get(IslandCheckWarningKey), new PopupButtonSettings("Code.popup_ok", () =>
        {
            OnIslandWarningClose();
        }), null, "IslandWarning");

    }

    private void OnIslandWarningClose()
    {
        _shouldShowIslandWarning = false;
        _blockMovement -= MinTileZoom;
    }

    /// <summary>
    /// Runs after validation of SelectedTilerTile. It starts the island check, loads debug labels
    /// for the surrounding tiles and builds popup buttons for the failure types. Every button
    /// callback subtracts the MinTileZoom that the continue handler adds before showing the popup.
    /// The button listeners are cleared and rebuilt each time, so only the latest result is acted
    /// on.
    /// </summary>
    public void OnTileValidationComplete(TileValidator.ValidationCallback result)
    {
        if (SelectedTilerTile == null)
            return;
        
        _islandAreaChecker.CheckArea(SelectedTilerTile.Coords, result, 4, OnIslandAreaCheckDone);
		
        LoadTilesLabel(result.coords);
		
        PopupButtonSettings btnOnConfirm = null;
        PopupButtonSettings btnOnDeny = null;
        // Captured now, so the handler and the analytics report the tile that was validated even
        // if the selection later changes.
        var currentTileCoord = tileSelector.CurrentTileCoord;
        if (result.type == TileValidator.ValidationResultType.TileIsNotPlayable)
        {
            btnOnConfirm = new PopupButtonSettings("Code.popup_ok", () =>
            {
                tileSelector.Unselect(true);
                _blockMovement -= MinTileZoom;
            });
        }
        else if (result.type == TileValidator.ValidationResultType.TileIsPlayableButIsDifficult)
        {
            btnOnConfirm = new PopupButtonSettings("Code.popup_yes", () =>
            {
                _customizeController.Show(tileSelector.CurrentCityName);
                _blockMovement -= MinTileZoom;
            });
            btnOnDeny = new PopupButtonSettings("Code.popup_no", () =>
            {
                tileSelector.Unselect(true);
                _blockMovement -= MinTileZoom;
            });
        }
        else if (result.type == TileValidator.ValidationResultType.TileIsNotPlayableButCanBeOpenInMapEditor)
        {
            btnOnConfirm = new PopupButtonSettings(OpenInMapEditorTranslationKey, () =>
            {
                _blockMovement -= MinTileZoom;
                string formattedString = $"{tileSelector.CurrentTileCoord.x} {tileSelector.CurrentTileCoord.y}";
                MapEditor.MapEditorController.Instance.Open(formattedString);
            });
            btnOnDeny = new PopupButtonSettings("Code.popup_cancel", () =>
            {
                _blockMovement -= MinTileZoom;
                tileSelector.Unselect(true);
            });
        }

        startButton.onClick.RemoveAllListeners();
        startButton.onClick.AddListener(LoadTile);
        startButton.onClick.AddListener(_customizeController.Hide);
        
        continueButton.button.onClick.RemoveAllListeners();
        // Order of checks: the island warning comes first and returns without raising
        // TileMarkConfirmed. A playable or suggested tile opens the customise panel. Anything else
        // shows the result popup and sends a MAP_ERROR event with the tile coordinates and the
        // error id.
        continueButton.button.onClick.AddListener(() =>
        {
            if (_shouldShowIslandWarning)
            {
                ShowIslandAreaWarning();
                return;
            }
            if((result.type == TileValidator.ValidationResultType.TileIsPlayable) || suggestedMapContainer.IsSuggested(currentTileCoord))
            {
                _customizeController.Show(tileSelector.CurrentCityName);
            }
            else
            {
                _blockMovement += MinTileZoom;
                _popup.Show(result.message, btnOnConfirm, btnOnDeny, result.id);
					
                // The dictionary is reused between reports, so it is cleared before the four keys
                // are added again.
                tileParameters.Clear();
                tileParameters.Add("tile15_x", currentTileCoord.x);
                tileParameters.Add("tile15_y", currentTileCoord.y);
                tileParameters.Add("tile_z", currentTileCoord.z);
                tileParameters.Add("error", result.id);
					
                AnalyticsHandler.Instance.Send("MAP_ERROR", tileParameters);
            }
            TileMarkConfirmed?.Invoke(result);
        } );
    }

    private void ConfirmMarkTile(TileValidator.ValidationResult result)
    {
        _popup.Show(LEManager.Get(PrologueMarkTileSuccessfullyTranslationKey),
            new PopupButtonSettings("Code.popup_ok",
                () => { HideTiler(); }), null, "ConfirmMarkTile");
    }

    private void CancelMarkTile()
    {
        _blockMovement -= MinTileZoom;
    }

    /// <summary>
    /// Opening the customise panel blurs the background, fades the gradient from 0 to 0.15 over 0.4
    /// seconds, shows the start button and blocks input until OnHideCustomizePanel subtracts the
    /// same amount.
    /// </summary>
    private void OnShowCustomizePanel(string cityName)
    {
        blurBackgroundPanel.MakeBlur();
        gradient.DOFade(0, 0);
        gradient.DOFade(0.15f, .4f);
        
        startButton.gameObject.SetActive(true);
        
        _blockMovement += MinTileZoom;
    }

    public void OnHideCustomizePanel()
    {
        blurBackgroundPanel.Hide();
        startButton.gameObject.SetActive(false);
        
        _blockMovement -= MinTileZoom;
    }

    public void ActiveStartButton(bool value)
    {
        continueButton.SetEnabled(value);
    }

    /// <summary>
    /// Loads debug stats into each existing tile of the 3x3 block around the coordinate at its
    /// zoom. Missing tiles, and a missing manager or stats service, are skipped silently.
    /// </summary>
    public void LoadTilesLabel(GoogleGeoTileCoordinate coordinate)
    {
        for (int x = -1; x <= 1; x++)
        {
            for (int y = -1; y <= 1; y++)
            {
                GoogleGeoTileCoordinate xyCoordinate = new GoogleGeoTileCoordinate(coordinate.Tx + x, coordinate.Ty + y, coordinate.Zoom);

                TilerTile tileToLoad = TilesManager?.GetTiles(xyCoordinate.Zoom)?.GetTile(xyCoordinate) as TilerTile;
                if (tileToLoad != null && _tilesStatsManager != null)
                {
                    TileStats tileStats = _tilesStatsManager.Get(xyCoordinate);
                    tileToLoad.LoadDebug(tileStats);
                }
            }
        }
    }

    /// <summary>
    /// Stores the flag in a static property and applies it to every existing zoom-15 tile; it
    /// returns early if no grid exists yet.
    /// </summary>
    public void ShowTilesDebug(bool value)
    {
        ShowTilesDebugLabel = value;

        var tilesToReplace = TilesManager?.GetTiles(MaxTileZoom)?.GetTiles();
        if (tilesToReplace == null)
            return;

        foreach (var tile in tilesToReplace)
        {
            if (tile != null)
            {
                (tile as TilerTile)?.SetDebugState(value);
            }
        }
    }

    /// <summary>
    /// A zero tile coordinate means nothing is selected, so the method does nothing. Otherwise it
    /// stops spawning and downloads before the map loads. A tile counts as known if a downloaded
    /// city record with non-zero tx exists or the tile is suggested; unknown tiles make the loading
    /// screen show a warning tip. The grids are discarded at the end, which makes LateUpdate stop
    /// handling input.
    /// </summary>
    public void LoadTile()
    {
        if (tileSelector.CurrentTileCoord == Vector3Int.zero)
            return;
        
        StopAllCoroutines();
        
        _tileDownloader.Cancel();
        _playableTilesController.Cancel();

        _lastLoadedCoords = new GoogleGeoTileCoordinate(tileSelector.CurrentTileCoord.x, tileSelector.CurrentTileCoord.y, MaxTileZoom);

        bool cityContains = downloadedCities.GetCity(_lastLoadedCoords.Tx, _lastLoadedCoords.Ty).tx != 0;

        if (!suggestedMapContainer.IsSuggested(tileSelector.CurrentTileCoord))
        {
            // For unsuggested tiles the server is pinged first, and the city data is saved only
            // when a connection is reported.
            _serverConnection.PingServer(TrySaveTileToDownloadedData);
        }
        else
        {
            cityContains = true;
        }
            
        startButton.gameObject.SetActive(false);

        // The HQ marker offset applies only when the HQ was marked on this same tile in Init;
        // otherwise the default is passed.
        var hqOffset = _lastHqCoords.Equals(_lastLoadedCoords) ? _lastHqPosition : default;
        Commands.MenuConsoleCommandsHandler.LoadTileWithConfiguration(_lastLoadedCoords.Tx, _lastLoadedCoords.Ty, MaxTileZoom, _mapConfig.Padding, Vector2Int.zero, null, hqOffset);
        
        if (!cityContains)
        {
            LoadingScreenCanvas.Instance.ShowWarningTip();
        }
        
        ClearTiles();
    }

    private void TrySaveTileToDownloadedData(bool isInternetConnection)
    {
        if (isInternetConnection && TilesGraphicManager.IsTileValid(_lastLoadedCoords.Tx, _lastLoadedCoords.Ty, MaxTileZoom))
        {
            _citiesManager.GetCityDataAsync(_lastLoadedCoords, SaveCityDataToDownloadedCities);
        }
    }

    /// <summary>
    /// Uses the first suggestion, not the most populous one. A null or empty result saves the tile
    /// as "Outskirts" with an empty country.
    /// </summary>
    private void SaveCityDataToDownloadedCities(TileCitySuggestion[] suggestion)
    {
        var cityName = "Outskirts";
        var country = "";
        if (suggestion  is {Length: > 0})
        {
            cityName = suggestion[0].name;
            country = suggestion[0].country;
        }
        
        downloadedCities.SaveNewCity(_lastLoadedCoords, cityName, country);
    }

    public void SetAlpha(float alphaValue)
    {
        canvasGroup.alpha = alphaValue;
    }

    /// <summary>
    /// Builds a fresh set of grids for zoom 15 down to 10 around the given zoom-15 tile, creates
    /// the downloader, movement and layers, applies the starting zoom and shows the view. A
    /// non-zero hqCoordinate also spawns the centre tile and places the HQ marker on it.
    /// blockSelector becomes IsCurrentLocationSuggested and changes the continue button's label.
    /// </summary>
    public void Init(GoogleGeoTileCoordinate coords, int startZoom, bool blockSelector = false, bool selectCurrentTile = false, GeoCoordinate hqCoordinate = default)
    {
        IsActive = true;
        IsCurrentLocationSuggested = blockSelector;
        var tileGraphicResolution = config.tileGraphicResolution;
        var currentResolution = Screen.currentResolution;
        CalculateTilerGrid(ref tileGraphicResolution, currentResolution);

        TilesManager = new TilesManager(MinTileZoom, MaxTileZoom);
        var requests = new RequestsDispatcher(serversConfig);
        _serverRequestnAnalyticsSender.RegisterDispatcher(requests);
        _tileDownloader = new TilesGraphicManager(requests, graphicTileConfig, this, TilesManager);

        if (tileSelector == null)
        {
            tileSelector = Instantiate(tileSelectorPref, transform);
            tileSelector.OnUnselect += OnTileUnselectHandler;
        }

        tileSelector.Init(this, _citiesManager, _serverConnection, _popup, blockSelector);

        // Each coarser level gets the parent tile of coords by dividing by 2^(15 - zoom). For
        // example, Tx 17001 gives 8500 at zoom 14 and 4250 at zoom 13.
        List<Vector2> deltas = new List<Vector2>();
        for (int zoom = MaxTileZoom; zoom >= MinTileZoom; zoom--)
        {
            TileZoom = zoom;
            var xMod = (int)(coords.Tx / Mathf.Pow(2f, (MaxTileZoom - zoom)));
            var yMod = (int)(coords.Ty / Mathf.Pow(2f, (MaxTileZoom - zoom)));
            GoogleGeoTileCoordinate layerCoords = new GoogleGeoTileCoordinate(xMod, yMod, TileZoom);
            Vector2 cellAnchor = new Vector2();
            // Earlier offsets are halved once per level and summed into this level's anchor. For
            // example, an odd Tx at zoom 15 with a width of 256 adds deltaX -256, which becomes
            // -128 at zoom 14 and -64 at zoom 13, so coarser grids line up with the finer ones.
            for (int i = 0; i < deltas.Count; i++)
            {
                deltas[i] /= 2;
                cellAnchor += deltas[i];
            }

            if (!TilesManager.HaveTile(TileZoom))
            {
                TilesManager.AddGrid(new TileGrid(_tileGraphicWidth, tileGraphicResolution, cellAnchor, layerCoords.Tx, layerCoords.Ty, TileZoom), TileZoom);
            }

            // The non-short-circuit & still gives a plain logical AND here; selection is deferred
            // to DelaySelect.
            if (zoom == MaxTileZoom & selectCurrentTile)
                StartCoroutine(DelaySelect(layerCoords));

            // Odd tile indices add an offset of one tile width or height; even indices add none.
            var deltaX = -_tileGraphicWidth * (layerCoords.Tx % 2);
            var deltaY = tileGraphicResolution * (layerCoords.Ty % 2);
            deltas.Add(new Vector2(deltaX, deltaY));
        }

        // TilerViewReady is also raised immediately, so input is not held back waiting for the
        // first download.
        _tileDownloader.OnFinishDownload += () => TilerViewReady = true;
        TilerViewReady = true;
        _movesToGlobe = 0f;
        
        // Zoom starts at 0, so ZoomLayers(startZoom) runs a full tween from 0 to the clamped start
        // zoom. The move that follows shifts the layers by half a tile.
        Zoom = 0f;
        layers.Init(MinTileZoom, MaxTileZoom);
        spawner.Init();
        _movement = new TilerMovement(layers, TilesManager);
        ZoomLayers(startZoom);
        _movement.Move(new Vector2(-_tileGraphicWidth / 2f, tileGraphicResolution / 2f));

        ActiveStartButton(false);
        continueButton.SetLabelText(blockSelector);
        
        _opacityChanger.ShowTilerView();
        raycaster.enabled = true;
        
        _playableTilesController.Init(_tileValidator, TilesManager, this, _tilesFade);
        
        // A default coordinate has zero latitude and longitude and clears the HQ marker state. A
        // coordinate with exactly one zero component clears it too.
        if ((double)hqCoordinate.Latitude != 0 && (double)hqCoordinate.Longitude != 0)
        {
            var newTile = spawner.SpawnTile(coords);
            _playableTilesController.Add(coords);
            _lastHqPosition = TilerTileMarker.Mark(newTile, hqCoordinate, tileHQMarker);
            _lastHqCoords = coords;
        }
        else
        {
            _lastHqPosition = default;
            _lastHqCoords = default;
        }
    }

    private void OnTileUnselectHandler()
    {
        ActiveStartButton(false);
        SelectedTilerTile = null;
    }

    /// <summary>
    /// Waits one frame so that Init has finished building the grids before selecting. It then
    /// selects the zoom-15 tile and validates it just as ValidateCurrentTile does.
    /// </summary>
    private IEnumerator DelaySelect(GoogleGeoTileCoordinate coordinates)
    {
        yield return null;
        tileSelector.Select(new Vector3Int(coordinates.Tx, coordinates.Ty, MaxTileZoom));
        SelectedTilerTile = GetSelectedTile();
        _tileValidator.ValidateTile(SelectedTilerTile.Coords, OnTileValidationComplete);
    }

    /// <summary>
    /// Marks the tile's graphic as ready and counts the ready tiles on its zoom layer. The view
    /// counts as ready once that count reaches _tilesInWidth * _tilesInHeight.
    /// </summary>
    public void CheckTilerViewState(TilerTile tilerTile)
    {
        tilerTile.GraphicReady = true;

        var counter = 0;
        foreach (var tile in TilesManager.GetTiles(tilerTile.Zoom).GetTiles())
        {
            if (((TilerTile) tile).GraphicReady)
                counter++;
        }

        if (counter < _tilesInWidth * _tilesInHeight)
            return;

        TilerViewReady = true;
    }

    /// <summary>
    /// Uses the tile resolution for both height and width. For example, a 1920x1080 screen with
    /// 256-pixel tiles gives 1080/256 = 4 rows by integer division and RoundToInt(7.5) = 8 columns.
    /// </summary>
    private void CalculateTilerGrid(ref int tileGraphicHeight, Resolution currentResolution)
    {
        _tilesInHeight = currentResolution.height / tileGraphicHeight;
        _tilesInWidth = Mathf.RoundToInt((float) currentResolution.width / tileGraphicHeight);
        _tileGraphicWidth = config.tileGraphicResolution;
        TileSize = new Vector2(_tileGraphicWidth, tileGraphicHeight);
    }

    /// <summary>
    /// After this, TilesManager is null until the next Init, and LateUpdate returns early.
    /// </summary>
    public void ClearTiles()
    {
        TilesManager.DestroyTiles();
        TilesManager = null;
    }

    /// <summary>
    /// Scroll input starts one zoom tween at a time. A downward scroll closes the tiler once
    /// _movesToGlobe has built up to 5. A primary-button press records the cursor, holding it drags
    /// the layers, and releasing it respawns the visible tiles.
    /// </summary>
    private void LateUpdate()
    {
        if (!Movement || !TilerViewReady) return;
        if (TilesManager == null) return;

        if (_player.GetAxis("ZoomChange") != 0 && !_isScrolling)
        {
            _isScrolling = true;
            ZoomLayers(_player.GetAxis("ZoomChange") * config.zoomSensitivity);
        }

        if (_player.GetAxis("ZoomChange") < 0 && _movesToGlobe >= TileZoomToLeaveTiler)
        {
            HideTiler();
        }
        
        if (_player.GetButtonDown("PrimaryAction"))
        {
            _currentCursorPos = Input.mousePosition;
            return;
        }

        if (_player.GetButton("PrimaryAction"))
        {
            if (_currentCursorPos != Input.mousePosition)
            {
                Dragging = true;

                // Scales the screen delta by 2^(15 - Zoom). At Zoom 12 that is 8, the inverse of
                // the 1/8 scale RefreshLayersScale gives the zoom-15 layer.
                var offset = (Input.mousePosition - _currentCursorPos) * Mathf.Pow(2, (MaxTileZoom - Zoom));
                _movement.Move(offset * config.moveSensitivity);
            }

            _currentCursorPos = Input.mousePosition;
            return;
        }

        // The drag flag is cleared only when no tile is selected; with a selection the method
        // returns first.
        if (_player.GetButtonUp("PrimaryAction"))
        {
            RefreshTiles();
            if (tileSelector.CurrentTileCoord != Vector3Int.zero)
                return;
            if (!Dragging)
                return;

            Dragging = false;
            _pointerEventData.position = Input.mousePosition;
        }
    }

    /// <summary>
    /// Stops any spawning pass still in progress, so only one pass at a time changes the grids.
    /// </summary>
    private void RefreshTiles()
    {
        if(_spawnTilesCoroutine != null)
            StopCoroutine(_spawnTilesCoroutine);
        
        _spawnTilesCoroutine = StartCoroutine(SpawnTilesInCamera());
    }

    /// <summary>
    /// For each layer whose generate range holds the current Zoom, from coarse to fine, finds the
    /// tiles that cover a 1920x1080 rect plus the layer's margin at its current scale. It destroys
    /// tiles outside that set and spawns the missing ones, yielding a frame about every ten
    /// operations to spread the work.
    /// </summary>
    private IEnumerator SpawnTilesInCamera()
    {
        var layersList = config.Layers.Where(IsLayerInGenerateRange).OrderBy(p => p.tile).ToList();
        
        foreach (var layer in layersList)
        {
            var tileGridLayer = TilesManager.GetTiles(layer.tile);
            var coordinates = tileGridLayer.GetTilesCoords(new Rect(0f, 0f, 1920f, 1080f), layer.downloadMargin, layers.GetLayer(layer.tile).localScale.x).ToList();
            var coordinatesToRemove = tileGridLayer.GetTiles().Select(p => p.Coords).Except(coordinates).ToList();

            var counter = 0;
            foreach (var coordinate in coordinatesToRemove)
            {
                // Tiles below zoom 15 are dropped from the download queue; zoom-15 tiles are
                // dropped from playability tracking instead.
                if(coordinate.Zoom != MaxTileZoom)
                {
                    _tileDownloader.RemoveFromQueue(coordinate);
                }
                else
                {
                    _playableTilesController.Remove(coordinate);
                }
                
                spawner.DestroyTile((TilerTile)tileGridLayer.GetTile(coordinate));
                if (counter >= 10)
                {
                    yield return null;
                    counter = 0;
                }
                counter++;
            }

            counter = 0;
            foreach (var coordinate in coordinates)
            {
                var newTile = TilesManager.GetTiles(layer.tile)?.GetTileByCoordinates(coordinate);

                if (!newTile)
                {
                    newTile = spawner.SpawnTile(coordinate);
                    
                    // New coarse tiles are queued for graphic download, while new zoom-15 tiles go
                    // to the playable-tiles controller.
                    if(layer.tile != MaxTileZoom)
                        _tileDownloader.AddToQueue(newTile.Coords);
                    else
                        _playableTilesController.Add(newTile.Coords);

                    if (counter >= 10)
                    {
                        yield return null;
                        counter = 0;
                    }
                }

                counter++;
            }
        }
    }

    /// <summary>
    /// Clamps the target zoom to the config range, changes visibility for every layer except zoom
    /// 15 whose visibility range it crosses, and tweens the layer scales to the new zoom. An
    /// unchanged clamped zoom clears _isScrolling at once, so the next scroll input is accepted.
    /// </summary>
    private void ZoomLayers(float value)
    {
        // Go back to globe zoom logic
        if (Zoom + value < MinTileZoom)
        {
            // Only attempts below MinTileZoom count toward leaving the tiler. At Zoom 10, a value
            // of -2.5 adds 0.5, so it takes 10 such scrolls to reach 5; any zoom at or above 10
            // resets the count.
            _movesToGlobe += -value / 5f;
        }
        else
        {
            _movesToGlobe = 0;
        }
        
        float newZoom = Mathf.Clamp(Zoom + value, config.minZoom, config.maxZoom);

        if (newZoom.Equals(Zoom))
        {
            _isScrolling = false;
            return;
        }

        // Killing the running sequence stops an older tween before the new one starts.
        _sequence?.Kill();
        _sequence = DOTween.Sequence();
        foreach (var layer in config.Layers)
        {
            var visibility = newZoom >= layer.zoomToVisibility.x && newZoom <= layer.zoomToVisibility.y;
            var tileGrid = TilesManager.GetTiles(layer.tile);
            if (visibility != tileGrid.IsVisible && layer.tile != MaxTileZoom)
            {
                tileGrid.ChangeVisibility(visibility);
                _tilesFade.FadeLayer(tileGrid);
            }
        }

        float tempZoom = Zoom;
        _sequence.Append(DOTween.To(() => tempZoom, x => tempZoom = x, newZoom, config.zoomDuration).OnUpdate(
            () => { RefreshLayersScale(tempZoom); }).OnComplete(() =>
        {
            Zoom = newZoom;

            // Tiles are respawned only when the integer zoom changes or the grid at that zoom has
            // no tiles. Input is unblocked and listeners are told only after the tween has
            // finished.
            if (TileZoom != (int) Zoom || TilesManager.GetTiles(TileZoom).GetTiles().Count == 0)
            {
                TileZoom = (int) Zoom;
                RefreshTiles();
            }

            _isScrolling = false;
            OnZoomChanged?.Invoke(Zoom);
        }));
    }

    /// <summary>
    /// Both branches work out to 2^(zoom - i). At zoom 12.5, layer 15 gets about 0.177, layer 13
    /// about 0.707 and layer 12 about 1.414.
    /// </summary>
    private void RefreshLayersScale(float zoom)
    {
        for (int i = MinTileZoom; i <= MaxTileZoom; i++)
        {
            float targetScale = 1;

            if (i >= zoom)
                targetScale = 1f / Mathf.Pow(2, i - zoom);
            else
                targetScale = Mathf.Pow(2, zoom - i);
            
            layers.GetLayer(i).localScale = new Vector3(targetScale, targetScale, 1);
        }
    }

    /// <summary>
    /// Maps the mouse into this controller's RectTransform through the canvas camera. The grid then
    /// converts that point to tile indices, taking the layer's current scale into account.
    /// </summary>
    public Vector2Int GetCurrentTileCoordinatesUnderMouse(int zoom)
    {
        RectTransformUtility.ScreenPointToLocalPointInRectangle(transform as RectTransform, 
            Input.mousePosition, 
            canvas.worldCamera, 
            out var mousePosition);
        
        var tileGrid = TilesManager.GetTiles(zoom);
        var layerScale = GetCurrentLayerScale(zoom);
        
        var result = tileGrid.GetTileCoordinates(mousePosition.x, mousePosition.y, layerScale);
        return result;
    }

    public Vector2Int GetCenterTileCoordinate(int zoom)
    {
        return TilesManager.GetTiles(zoom).GetCenterScreenTileCoordinate();
    }

    public float GetCurrentLayerScale(int zoom)
    {
        return layers.GetLayer(zoom).localScale.x;
    }

    /// <summary>
    /// Both ends of the range are inclusive.
    /// </summary>
    private bool IsLayerInGenerateRange(TileZoomRange layer)
    {
        return Zoom >= layer.zoomToGenerate.x && Zoom <= layer.zoomToGenerate.y;
    }
}
