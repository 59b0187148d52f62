/*
 * Lets the player pick a map tile on layer 15 by clicking, and shows that tile's city and country
 * names. Each frame, LateUpdate tracks the tile under the mouse and positions the hover and
 * selection overlays. It turns a click made without moving the mouse into a server ping, whose
 * callback runs Select or Unselect. Select stores the tile in CurrentTileCoord and calls Load,
 * which asks CitiesManager for city data. If that fails, it falls back to names kept by the grid
 * controller and finally to "Outskirts". Init must run first, since it supplies every
 * collaborator, and CurrentTileCoord equal to Vector3Int.zero stands for no selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DecisionPopup;
using Gameplay;
using MapOperator.Runtime.Data.Dto;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

namespace MapTiler
{
    public class TileSelector : MonoBehaviour
    {
        [SerializeField] private CanvasGroup mouseOverCanvasGroup;
        [SerializeField] private CanvasGroup selectedCanvasGroup;
        [SerializeField] private TMPro.TextMeshProUGUI cityNameText;
        [SerializeField] private TMPro.TextMeshProUGUI countryNameText;
        [SerializeField] private RectTransform selectedTileRect;
        [SerializeField] private RectTransform mouseOverTileRect;
        /// <summary>
        /// Sibling index given to both overlay rects after they are moved under this object's
        /// parent.
        /// </summary>
        private const int SiblingIndex = 3;
        private const int PlayerId = 0;
        private const int TileLayer = 15;
        private ServerConnection _serverConnection;
        private DecisionPopupController _popup;
        private TilesGridController _gridController;
        private Vector3Int _currentMouseTileCoords;
        private Vector3 _lastMousePosition;
        private CitiesManager _citiesManager;
        private Player _player;
        public Vector3Int CurrentTileCoord { get; private set; } = Vector3Int.zero;
        private int _currentLodZoom;
        /// <summary>
        /// Set when the server ping reports no connection, and cleared one frame after the popup is
        /// confirmed. While set, clicks cannot start a new selection.
        /// </summary>
        private bool _blockSelect;
        /// <summary>
        /// Set from Init. While true, the hover overlay stays hidden and clicks are ignored.
        /// </summary>
        private bool _blockSelector;
        /// <summary>
        /// True during the first real-time second after Init, through BlockInputs.
        /// </summary>
        private bool _blockInputs;
        private readonly WaitForSecondsRealtime _startBlockInputsTime = new(1);
        private const string _serversUnreachableKey = ("Code.cityFinder.serversUnreachable");

        [SerializeField] private List<ZoomLOD> zoomLODGroup;

        public string CurrentCityName => cityNameText.text;
        public string CurrentCityCountry => countryNameText.text;

        /// <summary>
        /// Static, so the last name set by any selector or by SetSelectedCityName is readable
        /// without an instance.
        /// </summary>
        public static string SelectedCityName { get; private set; }

        public event Action OnSelectManually;
        public event Action OnUnselect;

        /// <summary>
        /// Public entry that selects a tile directly, skipping the ping, the grid checks and
        /// OnSelectManually.
        /// </summary>
        public void Select(Vector3Int tileCoord)
        {
            CurrentTileCoord = tileCoord;
            selectedCanvasGroup.alpha = 1;
            mouseOverCanvasGroup.alpha = 1;
            Load();
        }

        /// <summary>
        /// Callback passed to ServerConnection.PingServer after a click. Returns early while the
        /// grid view is not ready or the overlays are gone. Without a connection, it shows the
        /// popup and blocks selection instead of selecting.
        /// </summary>
        private void Select(bool isInternetConnection)
        {
            if(!_gridController.TilerViewReady)
            {
                return;
            }
            
            if (selectedCanvasGroup == null || mouseOverCanvasGroup == null)
            {
                return;
            }
            
            if (!isInternetConnection)
            {
                _popup.Show(Language.LEManager.Get(_serversUnreachableKey, false),
                    new PopupButtonSettings("Code.popup_ok", OnNoInternetConfirm), null, _serversUnreachableKey);
                _blockSelect = true;
                return;
            }
            
            _gridController.ActiveStartButton(false);

            selectedCanvasGroup.alpha = 1;
            mouseOverCanvasGroup.alpha = 1;
            // The tile comes from the mouse position read in the latest LateUpdate, not from a
            // parameter.
            CurrentTileCoord = _currentMouseTileCoords;
            Load();
            
            _gridController.ValidateCurrentTile();
            OnSelectManually?.Invoke();
        }

        private void OnNoInternetConfirm()
        {
            // The unblock coroutine runs on the grid controller, so that object must be active.
            // Otherwise _blockSelect stays set.
            if (_gridController != null && _gridController.isActiveAndEnabled)
            {
                _gridController.StartCoroutine(DelayUnblock());
            }
        }

        IEnumerator DelayUnblock()
        {
            // Clearing is deferred by one frame, so input handled in the same frame as the
            // confirmation still sees selection as blocked.
            yield return null;
            _blockSelect = false;
        }

        public void Unselect(bool isInternetConnection)
        {
            // Unselect runs only when the ping reports a connection. Without one, the current
            // selection stays.
            if (isInternetConnection && _gridController != null && _gridController.isActiveAndEnabled)
            {
                _gridController.StartCoroutine(UnselectDelay());
            }
        }

        IEnumerator UnselectDelay()
        {
            // Uses the same one-frame deferral, so the reset lands after the current frame's input
            // has been handled.
            yield return null;

            // Hides the selection overlay but keeps hover enabled. Setting the coordinate to zero
            // marks that nothing is selected.
            selectedCanvasGroup.alpha = 0;
            mouseOverCanvasGroup.alpha = 1;
            CurrentTileCoord = Vector3Int.zero;
            OnUnselect?.Invoke();
        }

        /// <summary>
        /// The overlay rects were moved out of this object's hierarchy in Init, so they must be
        /// destroyed here explicitly rather than along with this object.
        /// </summary>
        void OnDestroy()
        {
            Destroy(selectedTileRect.gameObject);
            Destroy(mouseOverTileRect.gameObject);
        }

        public void Init(TilesGridController tilesGridController, CitiesManager citiesManager, ServerConnection serverConnection, DecisionPopupController popup, bool blockSelector)
        {
            _gridController = tilesGridController;
            _citiesManager = citiesManager;
            _serverConnection = serverConnection;
            _popup = popup;
            // Reparenting places the overlays beside this object. After the two calls below, the
            // hover rect holds index 3 and the selected rect comes right after it, so it draws
            // above the hover rect.
            var parent = transform.parent;
            selectedTileRect.SetParent(parent);
            mouseOverTileRect.SetParent(parent);
            selectedTileRect.SetSiblingIndex(SiblingIndex);
            mouseOverTileRect.SetSiblingIndex(SiblingIndex);
            // Starts from an unselected state. The reset itself happens one frame later, through
            // UnselectDelay.
            Unselect(true);
            StartCoroutine(BlockInputs());
            
            _blockSelector = blockSelector;

            // Input is read through Rewired player 0.
            _player = ReInput.players.GetPlayer(PlayerId);
        }

        IEnumerator BlockInputs()
        {
            _blockInputs = true;
            yield return _startBlockInputsTime;
            _blockInputs = false;
        }

        void LateUpdate()
        {
            if (_gridController == null || _gridController.TilesManager == null)
            {
                return;
            }
            
            // Without a grid for the tile layer there is nothing to position the overlays against,
            // so the frame is skipped.
            var tilesGrid = _gridController.TilesManager.GetTiles(TileLayer);
            if (tilesGrid == null)
            {
                return;
            }
            
            var tileScale = _gridController.GetCurrentLayerScale(TileLayer);
            var mouseCoords = _gridController.GetCurrentTileCoordinatesUnderMouse(TileLayer);
            _currentMouseTileCoords = new Vector3Int(mouseCoords.x, mouseCoords.y, TileLayer);

            if (_blockSelector)
            {
                mouseOverCanvasGroup.alpha = 0;
            }
            else
            {
                // Hover is hidden over the selected tile and whenever grid movement is off. For
                // example, hovering a different tile while movement is on gives alpha 1.
                mouseOverCanvasGroup.alpha = _currentMouseTileCoords == CurrentTileCoord ? 0 : _gridController.Movement ? 1 : 0;
            }

            // While movement is off, clicks, LOD changes and overlay positions are all left
            // untouched for the frame.
            if (!_gridController.Movement)
            {
                return;
            }

            if (!_blockInputs && !_blockSelector)
            {
                if (_player.GetButtonDown("PrimaryAction"))
                {
                    _lastMousePosition = Input.mousePosition;
                }
                else if (_player.GetButtonUp("PrimaryAction"))
                {
                    // Equal mouse positions at press and release count as a click rather than a
                    // drag. Clicking the tile that is already selected does nothing.
                    if (_lastMousePosition == Input.mousePosition && 
                        _currentMouseTileCoords != CurrentTileCoord && !_blockSelect)
                    {
                        // Select is only reached through the ping callback, so the selection
                        // happens once the server connection answers.
                        _serverConnection.PingServer(Select);
                    }
                }
                else if (_player.GetButtonUp("SecondaryAction"))
                {
                    _serverConnection.PingServer(Unselect);
                }
            }

            SetLOD();

            // With nothing selected, the selection rect follows the tile under the mouse.
            if (CurrentTileCoord != Vector3Int.zero)
            {
                selectedTileRect.localPosition = tilesGrid.GetTileWorldPosition(CurrentTileCoord.x, CurrentTileCoord.y, tileScale);
            }
            else
            {
                selectedTileRect.localPosition = tilesGrid.GetTileWorldPosition(_currentMouseTileCoords.x, _currentMouseTileCoords.y, tileScale);
            }
            mouseOverTileRect.localPosition = tilesGrid.GetTileWorldPosition(_currentMouseTileCoords.x, _currentMouseTileCoords.y, tileScale);
            // Both rects are scaled by the layer scale so they match the tile size at the current
            // zoom.
            mouseOverTileRect.localScale = new Vector3(tileScale, tileScale, 1);
            selectedTileRect.localScale = new Vector3(tileScale, tileScale, 1);
        }

        /// <summary>
        /// Runs only when TileZoom has changed since the last call. It turns all LOD elements off,
        /// then turns on the elements of the first group whose min–max range contains the zoom.
        /// Find yields the default value when no range matches, and then nothing is enabled. For
        /// example, with groups 10–12 and 13–15, zoom 14 enables only the second group.
        /// </summary>
        private void SetLOD()
        {
            if (!_currentLodZoom.Equals(_gridController.TileZoom))
            {
                zoomLODGroup.ForEach((group) => group.lodElements.ForEach((p) => p.SetActive(false)));
            
                var zoomGroup = zoomLODGroup.Find(p => _gridController.TileZoom >= p.minZoom && _gridController.TileZoom <= p.maxZoom);
                if(!zoomGroup.Equals(default(ZoomLOD)))
                {
                    zoomGroup.lodElements.ForEach(p => p.SetActive(true));
                }

                _currentLodZoom = _gridController.TileZoom;
            }
        }

        private void Load()
        {
            // Placeholder text shown while the city data is loading.
            cityNameText.text = "...";
            countryNameText.text = "";

            var cords = new MapOperator.Runtime.Geography.Coordinates.GoogleGeoTileCoordinate(CurrentTileCoord.x, CurrentTileCoord.y, TileLayer);

            // Tiles rejected by TilesGraphicManager skip the request and go straight to the
            // fallback names.
            if(TilesGraphicManager.IsTileValid(cords.Tx, cords.Ty, cords.Zoom))
            {
                _citiesManager.GetCityDataAsync(cords, OnGetCityData);
            }
            else
            {
                OnGetCityData(null);
            }
        }

        private void OnGetCityData(TileCitySuggestion[] data)
        {
            if (data != null && data.Length > 0)
            {
                // Prefers a name tag with the exact current locale, then one sharing its first two
                // characters, and otherwise the suggestion's default name. Only the first
                // suggestion is used.
                var name = data[0].nameTags.FirstOrDefault(p => p.lang == Language.LEManager.Instance.CurrentLocSet)
                           ?? data[0].nameTags.FirstOrDefault(p => p.lang.Substring(0, 2) == Language.LEManager.Instance.CurrentLocSet.Substring(0,2));

                SetCityName(name?.name ?? data[0].name);
                countryNameText.text = data[0].country;
            }
            else
            {
                // Fallback order: the suggested map container entry for the tile if it has a name,
                // then the downloaded cities. If neither gives a real place, the name becomes
                // "Outskirts".
                var mapTile = _gridController.suggestedMapContainer.mapsName.Find(p => p.tx == CurrentTileCoord.x && p.ty == CurrentTileCoord.y);
                var beyondTile = !string.IsNullOrEmpty(mapTile.name) ? mapTile : _gridController.downloadedCities.GetCity(CurrentTileCoord.x, CurrentTileCoord.y);
                if (!beyondTile.Equals(default(SugestedMapContainer.EarthlyPlace)) && beyondTile.name != "Outskirts")
                {
                    SetCityName(beyondTile.name);
                    countryNameText.text = beyondTile.country;
                }
                else
                {
                    SetCityName("Outskirts");
                    countryNameText.text = "";
                }
            }
        }

        private void SetCityName(string cityName)
        {
            cityNameText.text = cityName;
            SetSelectedCityName(cityName);
        }

        /// <summary>
        /// Public and static so the selected name can be set from outside the selector. It also
        /// writes the name to the log in the editor or development builds.
        /// </summary>
        public static void SetSelectedCityName(string cityName)
        {
            SelectedCityName = cityName;
            LogPrinter.PrintLogEditorOrDevBuild(cityName, "Selected city name: ");
        }
    }
}
