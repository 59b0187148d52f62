/*
 * Colors layer-15 tiles by playability when the toggle is on and the map zoom is at least 12.
 * Tiles handed in through Add wait in _tiles. Check moves the one nearest the view center into
 * _currentDownloaded and asks TileValidator to check it, with at most five tiles in flight at a
 * time. Each validation callback frees its slot, starts the next tile, and tints the tile's image
 * with the color for its result. Init must be called before the toggle is used, since it supplies
 * the collaborators the handlers rely on.
 */
using System.Collections.Generic;
using System.Linq;
using MapOperator.Runtime.Geography.Coordinates;
using MapOperator.Runtime.TileSelector;
using MapOperator.Runtime.TileSelector.Grid;
using MapOperator.Runtime.Utils.Async;
using MapTiler.TileValidation;
using UnityEngine;
using UnityEngine.UI;

namespace MapTiler
{
    public class TilerPlayableTilesController : MonoBehaviour
    {
        /// <summary>
        /// Tile zoom layer shared with TilerTile, which uses it to decide whether a tile shows
        /// playability labels.
        /// </summary>
        public const int Layer = 15;
        [SerializeField] private Toggle toggle;
        [SerializeField] private Color playableTileColor;
        [SerializeField] private Color difficultTileColor;
        [SerializeField] private Color noPlayableTileColor;
        
        private List<GoogleGeoTileCoordinate> _tiles = new List<GoogleGeoTileCoordinate>();
        private List<GoogleGeoTileCoordinate> _currentDownloaded;
        private const int MaxDownloadTiles = 5;
        private const int MinZoomToVisible = 12;

        private UnityCancellationTokenSource _unityCancellationTokenSource;
        private TilesGridController _controller;
        private TilesFadeSystem _fadeSystem;
        private TileValidator _validator;
        private TilesManager _tilesManager;
        /// <summary>
        /// Static, so TilerTile can read it when a tile is initialised. Reset to false on destroy.
        /// </summary>
        public static bool Active { get; private set; }

        public void Init(TileValidator validator, TilesManager tilesManager, TilesGridController controller, TilesFadeSystem fadeSystem)
        {
            _validator = validator;
            _tilesManager = tilesManager;
            _unityCancellationTokenSource = new UnityCancellationTokenSource();
            _currentDownloaded = new List<GoogleGeoTileCoordinate>(MaxDownloadTiles);
            _controller = controller;
            _fadeSystem = fadeSystem;
            
            // Starts off without firing OnToggleChanged, and the layer is hidden through
            // SetActive.
            toggle.SetIsOnWithoutNotify(false);
            SetActive(false);
            _controller.OnZoomChanged += OnZoomChanged;
        }

        private void Awake()
        {
            toggle.onValueChanged.AddListener(OnToggleChanged);
        }

        private void OnDestroy()
        {
            toggle.onValueChanged.RemoveListener(OnToggleChanged);
            if (_controller)
            {
                _controller.OnZoomChanged -= OnZoomChanged;
            }
            Active = false;
        }

        private void OnToggleChanged(bool active)
        {
            // Below zoom 12 the toggle value changes but nothing is shown. If the toggle is still
            // on when zoom reaches 12, OnZoomChanged turns the layer on then.
            if (_controller.Zoom < MinZoomToVisible)
            {
                return;
            }
            SetActive(active);
        }

        private void OnZoomChanged(float zoom)
        {
            if (zoom < MinZoomToVisible)
            {
                if (Active)
                {
                    SetActive(false);
                }
                return;
            }

            if (toggle.isOn && !Active)
            {
                SetActive(true);
            }
        }

        /// <summary>
        /// Turning on fills every free validation slot. For example, with two tiles in flight,
        /// three Check calls start up to three more. Turning off hides the layer but does not stop
        /// validations already started.
        /// </summary>
        private void SetActive(bool value)
        {
            Active = value;
            var grid = _tilesManager.GetTiles(Layer);
            grid.ChangeVisibility(value);
            _fadeSystem.FadeLayer(grid);
            if (value)
            {
                var freeSlots = MaxDownloadTiles - _currentDownloaded.Count;
                for (int i = 0; i < freeSlots; i++)
                {
                    Check();
                }
            }
        }

        public void Cancel()
        {
            // Pending tiles are dropped, while tiles already being validated are left to finish.
            _unityCancellationTokenSource?.Cancel();
            _tiles.Clear();
        }

        public void Add(GoogleGeoTileCoordinate tile)
        {
            // Duplicates, tiles already in flight and tiles rejected by TilesGraphicManager are
            // ignored. New tiles start validating only while Active.
            if (_tiles.Contains(tile) || _currentDownloaded.Contains(tile) || !TilesGraphicManager.IsTileValid(tile.Tx, tile.Ty, tile.Zoom))
            {
                return;
            }
        
            _tiles.Add(tile);
            if (Active)
            {
                Check();
            }
        }

        /// <summary>
        /// Only pending tiles can be removed. A tile already being validated is not affected.
        /// </summary>
        public void Remove(GoogleGeoTileCoordinate tile)
        {
            if (_tiles.Contains(tile))
            {
                _tiles.Remove(tile);
            }
        }

        private void Check()
        {
            if (_tiles.Count == 0 || _currentDownloaded.Count >= MaxDownloadTiles)
            {
                return;
            }
            
            var tile = GetMostUrgentTile();

            // A tile that has become invalid is dropped and the next one is tried. This recurses
            // until a valid tile is found or the queue empties.
            if (!TilesGraphicManager.IsTileValid(tile.Tx, tile.Ty, tile.Zoom))
            {
                if (_tiles.Remove(tile))
                    Check();
                return;
            }
            
            _tiles.Remove(tile);
            _currentDownloaded.Add(tile);
            _validator.ValidateTile(tile, OnValidationTileComplete);
        }

        private void OnValidationTileComplete(TileValidator.ValidationCallback result)
        {
            _currentDownloaded.Remove(result.coords);
            // The next tile is started whether or not the layer is still Active.
            Check();

            // The tile may have been unloaded in the meantime, in which case nothing is recolored.
            var graphicTile = _tilesManager.GetTiles(result.coords.Zoom).GetTile(result.coords) as TilerTile;

            if (graphicTile != null)
            {
                switch (result.type)
                {
                    case TileValidator.ValidationResultType.TileIsPlayable:
                        graphicTile.rawImage.color = playableTileColor;
                        break;
                    case TileValidator.ValidationResultType.TileIsNotPlayable:
                        graphicTile.rawImage.color = noPlayableTileColor;
                        break;
                    case TileValidator.ValidationResultType.TileIsPlayableButIsDifficult:
                        graphicTile.rawImage.color = difficultTileColor;
                        break;
                }
                // Removing the texture leaves only the tint color on the image.
                graphicTile.rawImage.texture = null;
                graphicTile.rawImage.enabled = true;
                graphicTile.noScavengedLabel.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Sorts the pending list by distance from the controller's center tile at each tile's
        /// zoom, and returns the closest. For example, with center (100, 200), tile (101, 200) at
        /// distance 1 comes before (103, 204) at distance 5. Returns the default coordinate when
        /// the token source is disposed or the list is empty.
        /// </summary>
        private GoogleGeoTileCoordinate GetMostUrgentTile()
        {
            if (_unityCancellationTokenSource.IsDisposed || _tiles.Count == 0)
            {
                return default;
            }

            _tiles = _tiles.OrderBy(p =>
                    Vector2.Distance(_controller.GetCenterTileCoordinate(p.Zoom), new Vector2(p.Tx, p.Ty))).ToList();

            return _tiles[0];
        }
    }
}
