/*
 * Lets the player search for a city by name, lists the matches as buttons and starts the tile grid
 * at the chosen place. A search runs after a server ping: SearchCityByName shows a loading popup,
 * starts the finder's async request and starts a 60-second real-time timeout. The finder's found
 * event clears that timeout and builds suggestion buttons; its failed event clears it and shows an
 * error popup. Choosing a suggestion centres the globe on it, starts the tile grid at zoom 15
 * unless the grid is already active, moves the suggestion to the front of a JSON-saved history and
 * sends a map-query analytics event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using DecisionPopup;
using Earth;
using Gameplay;
using JutsuGamesConfig.Runtime;
using Language;
using MapEssentials;
using MapEssentials.Extensions;
using MapOperator.Runtime.Configs.Parameters;
using MapOperator.Runtime.Data.Dto;
using MapOperator.Runtime.Geography;
using MapOperator.Runtime.Geography.Coordinates;
using MapOperator.Runtime.Geography.Units;
using MapOperator.Runtime.Providers;
using MapOperator.Runtime.Providers.Downloaders;
using MapOperator.Runtime.TileSelector.CityFinder;
using MapOperator.Runtime.Utils.Async;
using MapOperator.Runtime.Utils.Extensions;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Utilities;
using Zenject;
using Random = System.Random;

namespace UITools
{
    public class CityFinderView : UIObject
    {
        [SerializeField] private SimpleButton citySugestionButtonPrefab;
        [SerializeField] private Transform CitySugestionButtonParent;
        [SerializeField] private StartGameButton startGameButton;
        [SerializeField] private ResizeScrollRect resizeScrollRect;
        [SerializeField] private Button searchButton;
        [SerializeField] private TMP_InputField inputField;
        [SerializeField] private EventTriggerComponent inputFieldTrigger;
        [SerializeField] private Toggle smallCityToggle;
        
        [SerializeField] private TilesGridController tilesGridController;
        [SerializeField] private GameObject searchResultsPanel;
        [Inject] private DecisionPopupController _popup;
        [Inject] private ServerConnection _serverConnection;

        /// <summary>
        /// Tracks whether the results area is expanded; ScrollMoreResults flips it after each
        /// Expand or Reduce.
        /// </summary>
        private bool moreResults;
        /// <summary>
        /// History of chosen suggestions with the newest first, capped at 20 entries by
        /// InsertClickedSuggestion and written to the "Previous" cache file.
        /// </summary>
        private List<CitySuggestion> _clickedCitySuggestions = new List<CitySuggestion>();
        /// <summary>
        /// A new source is created for each search and passed to the finder; it is disposed on
        /// cancel, on timeout and in OnDestroy.
        /// </summary>
        private UnityCancellationTokenSource _unityCancellationTokenSource;
        /// <summary>
        /// Text captured when editing ends; it is used as the search term and later as the
        /// analytics label.
        /// </summary>
        private string _inputFieldText;
        private CityFinder _cityFinder;
        private CacheParameters _citySuggestionCacheParameters;
        private CacheParameters _citySuggestionLatLonCacheParameters;
        private const float SecondsToTimeout = 60f;
        private const int PlayerId = 0;
        private Player _player;
        /// <summary>
        /// Handle of the running timeout coroutine, which StopTimeout uses to stop a pending
        /// timeout popup.
        /// </summary>
        private Coroutine _timeout;
        /// <summary>
        /// Suggestion the tile grid is built from, set by a click on a suggestion or by the
        /// ShowTilerView overload that takes one.
        /// </summary>
        private CitySuggestion _selectedCitySuggestion;
        private MapConfig _mapConfig;
        
        public const string CitySearchPrefix = "City Search - ";
        private const string _findErrorPopupKey = "Code.cityFinder.error";
        public const string ServersUnreachablePopupKey = "Code.cityFinder.serversUnreachable";
        private const string _loadingResponsesPopupKey = "Code.cityFinder.loadingResponses";
        private const string _timeoutPopupKey = "Code.cityFinder.timeout";
        private const string _chineseCityChosenKey = "Code.cityFinder.chineseCityChosen";

        /// <summary>
        /// Analytics payload reused for every send: InitQuerySendParameters creates the keys and
        /// SendSelectedAnalyticsData overwrites their values.
        /// </summary>
        private Dictionary<string, object> _queryParameters;

        /// <summary>
        /// Wires the input field, search button, finder events and start button. It then builds the
        /// city finder from MapConfig with one cache for suggestions and another for their lat/lon
        /// lookups.
        /// </summary>
        protected override void Init()
        {
            base.Init();
            HandleIfDemoOrPrologue();
            inputField.onEndEdit.AddListener(OnEndEdit);

            inputFieldTrigger.OnPointerClickAction += OnClickInputFiled;
            // SearchCityByName is handed to PingServer as a callback that receives a connectivity
            // flag, so a button search passes through the reachability check.
            searchButton.onClick.AddListener(()=> _serverConnection.PingServer(SearchCityByName));
            searchResultsPanel.SetActive(false);
            
            MapConfig config = Configs.GetConfig<MapConfig>();
            var requestsDispatcher = new RequestsDispatcher(config.serversConfig);
            // Both cache parameter sets are stored in fields because the history load and save
            // reuse them after the finder is built.
            _citySuggestionCacheParameters = new CacheParameters(config.citySuggestionCacheConfig, null);
            _citySuggestionLatLonCacheParameters = new CacheParameters(config.citySuggestionLatLonCacheConfig, null);
            
            _cityFinder = new CityFinder(requestsDispatcher, _citySuggestionCacheParameters, _citySuggestionLatLonCacheParameters);
            _cityFinder.OnCitySuggestionsFound += OnCityFound;
            _cityFinder.OnFailedCitySuggestion += OnFindingFailed;

            startGameButton.OnStartGameClicked += ShowTilerView;
            resizeScrollRect.button.onClick.AddListener(ScrollMoreResults);
            
            // _player stays null when Rewired is not ready; OnEndEdit then looks at Return alone.
            if(ReInput.isReady) _player = ReInput.players.GetPlayer(PlayerId);
            if(Application.isPlaying) _mapConfig = Configs.GetConfig<MapConfig>();
            
            // Must run before any selection, because SendSelectedAnalyticsData writes into
            // _queryParameters.
            InitQuerySendParameters();

        }

        private void HandleIfDemoOrPrologue()
        {
        }

        /// <summary>
        /// Clicking into the input field clears the current result buttons and hides the results
        /// panel.
        /// </summary>
        private void OnClickInputFiled(PointerEventData data)
        {
            DestroyCityButtons();
        }

        private void ScrollMoreResults()
        {
            // Each click alternates between the two sizes: the first expands the area, the next
            // reduces it.
            if(moreResults) resizeScrollRect.Reduce();
            else resizeScrollRect.Expand();
            moreResults = !moreResults;
        }

        /// <summary>
        /// Resets the loading popup and stops the timeout, then replaces any previous buttons with
        /// the new results.
        /// </summary>
        private void OnCityFound(CitySuggestion[] citySuggestions)
        {
            _popup.ResetPopup();
            StopTimeout();
            DestroyCityButtons();
            searchResultsPanel.SetActive(true);
            if (citySuggestions != null)
            {
                foreach (var citySuggestion in citySuggestions)
                {
                    SpawnCityButton(citySuggestion);
                }
                // An empty array hides the panel again, while a null array leaves it shown with no
                // buttons.
                if(citySuggestions.Length == 0) searchResultsPanel.SetActive(false);
            }
        }

        /// <summary>
        /// Server failures show a localised message with the HTTP code put into {HTTPResponseCode};
        /// 404 and 429 use their own texts instead. Cache failures show the exception message.
        /// Other result types show no popup, and the timeout is stopped in every case.
        /// </summary>
        private void OnFindingFailed(IResult<CitySuggestions> result)
        {
            if (result is ServerResult<CitySuggestions> serverResult)
            {
                // For example, a 500 response keeps the generic text with "500" inserted.
                var errorMessage = LEManager.Get(_findErrorPopupKey).Replace("{HTTPResponseCode}",$"{serverResult.HTTPResponseCode}");
                
                switch (serverResult.HTTPResponseCode)
                {
                    case 404:
                        errorMessage = LEManager.Get("Code.cityFinder.error.404");
                        break;
                    case 429:
                        errorMessage = LEManager.Get("Code.cityFinder.error.429");
                        break;
                }
                
                _popup.Show(errorMessage, new PopupButtonSettings("Code.popup_ok", null), null, _findErrorPopupKey);
            }
            else if (result is CacheResult<CitySuggestions> cacheResult)
            {
                _popup.Show(cacheResult.Exception.Message, new PopupButtonSettings("Code.popup_ok", null), null);
            } 
            StopTimeout();
        }
        
        /// <summary>
        /// Skips suggestions that have no context. Each button selects its suggestion on click and
        /// then clears all buttons. Hovering previews the place on the globe, and leaving the
        /// button returns the globe to idle.
        /// </summary>
        private void SpawnCityButton(CitySuggestion citySuggestion)
        {
            if(citySuggestion.context == null) return;
                
            SimpleButton result = Instantiate(citySugestionButtonPrefab, CitySugestionButtonParent);
            result.button.onClick.AddListener(() => OnSuggestionSelected(citySuggestion));
            result.Load(citySuggestion);

            var onPointerEnter = new EventTrigger.Entry {eventID = EventTriggerType.PointerEnter};
            onPointerEnter.callback.AddListener((eventData) =>
            {
                // Passes coordinates[1] as latitude and coordinates[0] as longitude, the same
                // order ShowTilerView uses to build its GeoCoordinate.
                EarthManager.ShowPlace((float) citySuggestion.geometry.coordinates[1], (float) citySuggestion.geometry.coordinates[0], GetCityNameOfSuggestion(citySuggestion));
            });
            result.eventTriggert.triggers.Add(onPointerEnter);
            
            var onPointerExit = new EventTrigger.Entry {eventID = EventTriggerType.PointerExit};
            onPointerExit.callback.AddListener((eventData) =>
            {
                EarthManager.SetIdle();
            });
            result.eventTriggert.triggers.Add(onPointerExit);
            
            result.button.onClick.AddListener(DestroyCityButtons);
            var cityName = GetCityNameOfSuggestion(citySuggestion);
        }
        
        private string GetCityNameOfSuggestion(CitySuggestion citySuggestion)
        {
            // Picks the name for the system language and the current localisation set.
            return citySuggestion.GetCityName(LEManager.GetSysLang(), LEManager.Instance.CurrentLocSet);
        }

        /// <summary>
        /// If the suggestion's context holds the "cn" short code, movement is blocked by adding 10
        /// to _blockMovement, and the popup's OK removes the same 10, so any other blocks keep
        /// their counts. Because the loop breaks at the first match, the counter is raised once.
        /// </summary>
        public void OnSuggestionSelected(CitySuggestion citySuggestion)
        {
            if (citySuggestion.context != null)
            {
                foreach (var ct in citySuggestion.context)
                {
                    if (ct.short_code == "cn")
                    {
                        tilesGridController._blockMovement += 10;
                        _popup.Show(LEManager.Get(_chineseCityChosenKey), new PopupButtonSettings("Code.popup_ok", () =>
                        {
                            tilesGridController._blockMovement -= 10;
                        }), null);
                        break;
                    }
                }
            }
            
            // The globe is shown first, then the selection is stored, the grid is built, the
            // history is updated and analytics is sent. SendSelectedAnalyticsData reads
            // _selectedCitySuggestion, so that field must already be set when it runs.
            EarthManager.ShowPlace((float) citySuggestion.geometry.coordinates[1], (float) citySuggestion.geometry.coordinates[0], GetCityNameOfSuggestion(citySuggestion));
            _selectedCitySuggestion = citySuggestion;   
            ShowTilerView();
            
            InsertClickedSuggestion(_selectedCitySuggestion);
            
            SendSelectedAnalyticsData(citySuggestion.text);
        }
        
        /// <summary>
        /// Starts the grid at the given tile and zoom (15 by default) unless it is already active,
        /// passing blockSelector for both flags. The current selection is still recorded in the
        /// history.
        /// </summary>
        public void LoadPlace(GoogleGeoTileCoordinate coords, bool blockSelector, int startZoom = 15)
        {

            if (!tilesGridController.IsActive)
                tilesGridController.Init(coords, startZoom, blockSelector, blockSelector);

            InsertClickedSuggestion(_selectedCitySuggestion);
        }

        public void ShowTilerView(CitySuggestion citySuggestion)
        {
            // A null argument is ignored, so the existing selection is kept.
            if(citySuggestion == null) return;
            _selectedCitySuggestion = citySuggestion;
            ShowTilerView();
        }

        public void ShowTilerView()
        {
            // Returns without action when there is no selection or when the grid is already
            // running, so repeated clicks do not start the grid again.
            if(_selectedCitySuggestion == null || tilesGridController.IsActive) return;
            // The suggestion's lon/lat is projected to Mercator metres, then to the zoom-15 tile
            // that holds it in Google tile numbering. The grid starts on that tile at zoom 15 and
            // also receives the exact coordinate.
            var googleMeters = new MercatorGrid(1);
            var coords = new GeoCoordinate(new Longitude(_selectedCitySuggestion.geometry.coordinates[0]), new Latitude(_selectedCitySuggestion.geometry.coordinates[1]));
            var meters = MercatorGrid.LatLonToMeters(coords);
            var tile = MercatorGrid.ConvertToGoogleTileCoordinate(googleMeters.MetersToTile(meters, 15));
            tilesGridController.Init(tile, 15, false, true, coords);
        }

        private void DestroyCityButtons()
        {
            // Unity runs Destroy at the end of the frame, so destroying children while iterating
            // over the parent does not skip any of them.
            foreach (var t in CitySugestionButtonParent)
            {
                Destroy(((Transform) t).gameObject);
            }
            
            searchResultsPanel.SetActive(false);
        }

        private void OnDestroy()
        {
            // Unsubscribes from the input trigger so it does not call into a destroyed view.
            inputFieldTrigger.OnPointerClickAction -= OnClickInputFiled;
            _unityCancellationTokenSource?.Dispose();
        }

        private void OnEndEdit(string arg0)
        {
            _inputFieldText = arg0;
            // onEndEdit also fires when the field loses focus. The search therefore starts only
            // when Rewired's UISubmit is held or Return was pressed this frame; the text is stored
            // in either case.
            if((_player != null && _player.GetButton("UISubmit")) || Input.GetKeyDown(KeyCode.Return)) _serverConnection.PingServer(SearchCityByName);
        }

        private void SearchCityByName(bool isInternetConnection)
        {
            // When the servers cannot be reached, a popup is shown and no search is made.
            if (!isInternetConnection)
            {
                _popup.Show(LEManager.Get(ServersUnreachablePopupKey), new PopupButtonSettings("Code.popup_ok", OnNoInternetConfirm), null, ServersUnreachablePopupKey);
                return;
            }
            // An empty query stops here, before a token source or popup is created.
            if (string.IsNullOrEmpty(_inputFieldText)) return;
            
            // The loading popup's Cancel button disposes this source through OnCancelLoading.
            _unityCancellationTokenSource = new UnityCancellationTokenSource();
            _popup.Show(LEManager.Get(_loadingResponsesPopupKey), new PopupButtonSettings("Code.popup_cancel", OnCancelLoading), null, _loadingResponsesPopupKey);
            // Lowercases the query and strips characters that are invalid in file names; for
            // example, "New/York" becomes "newyork".
            string cityName = RemoveInvalidChars(_inputFieldText.ToLower());
            
            LogPrinter.PrintLog("Searched city: " + cityName, CitySearchPrefix);
            
            // Results come back through OnCityFound or OnFindingFailed, not through a return
            // value, so the timeout is started right after the request.
            _cityFinder.FindCityAsync(cityName, LEManager.Instance._currentLaungage.Id, _unityCancellationTokenSource).WrapErrors();
            CheckTimeout();
        }

        public string RemoveInvalidChars(string cityName)
        {
            // Splitting on the invalid characters and joining the pieces removes those characters;
            // runs of them only produce empty pieces.
            return string.Concat(cityName.Split(Path.GetInvalidFileNameChars()));
        }
        
        private void OnCancelLoading()
        {
            _unityCancellationTokenSource.Dispose();
            StopTimeout();
        }

        private void StopTimeout()
        {
            // A null handle means no timeout was started, so there is nothing to stop.
            if (_timeout != null)
                StopCoroutine(_timeout);
        }
        
        private void CheckTimeout()
        {
            // Any earlier timeout is stopped first so that a single one is pending. StartCoroutine
            // is skipped when the object is inactive, because Unity cannot start a coroutine
            // there.
            StopTimeout();
            if (gameObject.activeSelf)
            {
                _timeout = StartCoroutine(CheckSearchTimeout());
            }
        }

        private IEnumerator CheckSearchTimeout()
        {
            // Uses real time, so time scaling does not stretch the 60 seconds. When the time runs
            // out, the request's token source is disposed and the timeout popup is shown.
            yield return new WaitForSecondsRealtime(SecondsToTimeout);
            _unityCancellationTokenSource.Dispose();
            _popup.Show(LEManager.Get(_timeoutPopupKey), new PopupButtonSettings("Code.popup_ok", OnTimeoutConfirm), null, _timeoutPopupKey);
        }

        private void OnTimeoutConfirm()
        {
            
        }
        
        private void OnNoInternetConfirm()
        {
            
        }

        internal void SetTilerView(TilesGridController tilesGridController)
        {
            // Lets another component supply the grid controller in place of the serialized
            // reference.
            this.tilesGridController = tilesGridController;
        }
        
        /// <summary>
        /// Moves an entry equal to the suggestion to the front instead of adding a duplicate. For
        /// example, with 20 entries a new one makes 21 and the last, oldest one is removed. Each
        /// insert writes the list to disk.
        /// </summary>
        private void InsertClickedSuggestion(CitySuggestion citySuggestion)
        {
            if (_clickedCitySuggestions.Contains(citySuggestion))
            {
                _clickedCitySuggestions.Remove(citySuggestion);
            }
            _clickedCitySuggestions.Insert(0, citySuggestion);
            if (_clickedCitySuggestions.Count > 20) _clickedCitySuggestions.RemoveAt(_clickedCitySuggestions.Count-1);

            SaveClickedSuggestions(); 
        }

        /// <summary>
        /// Can reload the history from disk first, then spawns a button for each entry, adding to
        /// any buttons already shown.
        /// </summary>
        private void ShowClickedSuggestions(bool loadFromDisc = false)
        {
            if(loadFromDisc)LoadClickedSuggestions();
            foreach (CitySuggestion clickedCitySuggestion in _clickedCitySuggestions)
            {
                SpawnCityButton(clickedCitySuggestion);
            }
        }

        /// <summary>
        /// Uses the first cache directory whose "Previous" file holds a non-empty list. If no
        /// directory has one, the history in memory is left unchanged.
        /// </summary>
        private void LoadClickedSuggestions()
        {
            foreach (string path in _citySuggestionCacheParameters.EnumerateDirectories())
            {
                string filePath = Path.Combine(path, _citySuggestionCacheParameters.GetFileName("Previous"));
                if(!File.Exists(filePath)) continue;
                var clickedSuggestions = JsonSerializer.LoadJson<List<CitySuggestion>>(filePath, string.Empty);
                if (!clickedSuggestions.IsNullOrEmpty())
                {
                    _clickedCitySuggestions = clickedSuggestions;
                    return;
                }
            }
        }

        /// <summary>
        /// Writes the same history list to the "Previous" file in every directory of both caches,
        /// after calling ValidateDirectories on each cache.
        /// </summary>
        private void SaveClickedSuggestions()
        {
            _citySuggestionCacheParameters.ValidateDirectories();
            foreach (string path in _citySuggestionCacheParameters.EnumerateDirectories())
            {
                JsonSerializer.SaveJson(Path.Combine(path, _citySuggestionCacheParameters.GetFileName("Previous")), _clickedCitySuggestions, string.Empty);
            }
            
            _citySuggestionLatLonCacheParameters.ValidateDirectories();
            foreach (string path in _citySuggestionLatLonCacheParameters.EnumerateDirectories())
            {
                JsonSerializer.SaveJson(Path.Combine(path, _citySuggestionLatLonCacheParameters.GetFileName("Previous")), _clickedCitySuggestions, string.Empty);
            }
        }

        /// <summary>
        /// The starting values only set up the keys; each send overwrites all four of them.
        /// </summary>
        private void InitQuerySendParameters()
        {
            _queryParameters = new Dictionary<string, object>()
            {
                {"label", 15},
                {"tile15_x", 0},
                {"tile15_y", 0},
                {"objectID", ""}
            };
        }

        /// <summary>
        /// Computes the tile from _selectedCitySuggestion in the same way ShowTilerView does. The
        /// label is the raw search text, and objectID is the string the caller passes, which
        /// OnSuggestionSelected fills with the suggestion's text.
        /// </summary>
        private void SendSelectedAnalyticsData(string suggestionId)
        {
            var googleMeters = new MercatorGrid(1);
            var meters = MercatorGrid.LatLonToMeters(new GeoCoordinate(new Longitude(_selectedCitySuggestion.geometry.coordinates[0]), new Latitude(_selectedCitySuggestion.geometry.coordinates[1])));
            var tile = MercatorGrid.ConvertToGoogleTileCoordinate(googleMeters.MetersToTile(meters, 15));
            
            _queryParameters["label"] = _inputFieldText;
            _queryParameters["tile15_x"] = tile.Tx;
            _queryParameters["tile15_y"] = tile.Ty;
            _queryParameters["objectID"] = suggestionId;
            AnalyticsHandler.Instance.Send("MAP_QUERY", _queryParameters, false);
        }
    }
}
