/*
 * Keeps the scavenge icons of the expedition map in two tables keyed by tile coordinate. Load
 * builds in-zone icons for grid tiles with buildings left to scavenge. Out-of-zone icons are built
 * when an ExpeditionTile raises OnEnable for a scavengable, unscavenged tile, and removed on
 * disable or scavenge. The ScavengeGroup view layer and camera zoom control visibility, with
 * in-zone icons shown only when zoom exceeds ExpeditionGrid.MaxCameraY.
 * ExpeditionView.OnActiveChanged activates or deactivates both tables.
 */
using System.Collections.Generic;
using Cameras;
using Controllers;
using Gameplay.Core;
using Gameplay.MapLayers;
using MapEssentials;
using MapOperator.Runtime.Data;
using MapOperator.Runtime.Geography.Coordinates;
using ScriptableObjectScripts.UI;
using UI.MapIcons;
using Zenject;

namespace Expedition
{
    public class ExpeditionPoiIconsManager : MonoBehaviourSingleton<ExpeditionPoiIconsManager>
    { 
        [Inject] private PoiIconFactory _poiIconFactory;
        [Inject] private ViewLayersController _viewLayersController;
        [Inject] private BuildingsStats _buildingsStats;
        
        /// <summary>
        /// Also used by ExpeditionPoiDataProvider as the fallback POI for tiles without matching
        /// amenities.
        /// </summary>
        public static OsmTag ExpeditionTag = new OsmTag("SELROZO", "poi_expedition_tile");

        private readonly Dictionary<GoogleGeoTileCoordinate, PoisIconContainer> _poiInZone =
            new Dictionary<GoogleGeoTileCoordinate, PoisIconContainer>();

        private readonly Dictionary<GoogleGeoTileCoordinate, PoisIconContainer> _poiOutZone =
            new Dictionary<GoogleGeoTileCoordinate, PoisIconContainer>();

        /// <summary>
        /// Tracks whether in-zone icons are currently shown, letting OnZoomChange skip the loop
        /// when nothing would change.
        /// </summary>
        private bool _tilesInZoneIsActive;

        /// <summary>
        /// Covers a MapSize by MapSize block at zoom 15 with Tx increasing and Ty decreasing from
        /// Map.Coordinate. With MapSize 3 and origin (100, 200), Tx runs 100 to 102 and Ty 200 to
        /// 198. Dictionary.Add throws on a repeated coordinate, so Load must run once. Every icon
        /// ends hidden until layers or zoom turn it on.
        /// </summary>
        public void Load(IEnumerable<ExpeditionTilerTile> tiles)
        {
            for (var i = 0; i < ExpeditionGrid.MapSize; i++)
            {
                for (var j = 0; j < ExpeditionGrid.MapSize; j++)
                {
                    var tileCoordinate = new GoogleGeoTileCoordinate(
                        Map.Coordinate.Tx + i, 
                        Map.Coordinate.Ty - j, 
                        15);

                    if (!_buildingsStats.TileHaveBuildingsToScavenge(tileCoordinate)) 
                        continue;
                   
                    var tile = new TilerTilePoi(
                        ExpeditionGrid.TileCoordToWorldPosition(tileCoordinate, true),
                        0,
                        false);
 
                    var poiIconContainer = _poiIconFactory.Create(tile);
                    _poiInZone.Add(tileCoordinate, poiIconContainer);
                }
            }
            
            SetPoiVisibility(false);
        }
        
        protected override void Awake()
        {
            base.Awake();
            
            _buildingsStats.OnScavengeAllBuildingsInTile += DestroyTilePoi;
            ExpeditionView.OnActiveChanged += OnActiveExpedition;
            GameCamera.Active.OnZoomChange += OnZoomChange;
            _viewLayersController.OnLayersUpdated += OnLayersUpdated;
            
            // The ExpeditionTile events are static, so this manager hears every tile instance.
            ExpeditionTile.OnEnable += ExpeditionTileOnEnable;
            ExpeditionTile.OnDisable += ExpeditionTileOnDisable;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            
            _buildingsStats.OnScavengeAllBuildingsInTile -= DestroyTilePoi;
            ExpeditionView.OnActiveChanged -= OnActiveExpedition;
            _viewLayersController.OnLayersUpdated -= OnLayersUpdated;
            
            ExpeditionTile.OnEnable -= ExpeditionTileOnEnable;
            ExpeditionTile.OnDisable -= ExpeditionTileOnDisable;
        }

        private void ExpeditionTileOnEnable(ExpeditionTile tile)
        {
            var tilerTile = tile.TilerTile;
            // Tiles that cannot be scavenged, or are already scavenged, get no icon and no
            // scavenge handler.
            if(!(tilerTile.Scavengable && !tilerTile.IsScavenged()))
                return;

            tilerTile.OnScavenged += OnTileScavenged;
            var poiIconContainer = _poiIconFactory.Create(tile.TilerTile);
            tilerTile.SetPoiIconContainer(poiIconContainer);
            poiIconContainer.SetExpeditionMode();
            // Dictionary.Add throws if this coordinate already has an icon, so a tile must be
            // disabled before it is enabled again.
            _poiOutZone.Add(tile.TilerTile.Coords, poiIconContainer);
            
            // A new icon starts hidden while the scavenge layer group is off, matching the icons
            // created earlier.
            if(!ViewLayersController.ViewLayersData.IsLayerGroupActive(ViewLayerGroupId.ScavengeGroup))
                poiIconContainer.SetVisibility(false);
        }
        
        private void ExpeditionTileOnDisable(ExpeditionTile tile)
        {
            // The key is absent when the tile got no icon or OnTileScavenged already removed it,
            // so disabling such a tile does nothing.
            if (_poiOutZone.ContainsKey(tile.TilerTile.Coords))
            {
                tile.TilerTile.OnScavenged -= OnTileScavenged;
                DestroyTilePoi(tile.TilerTile.Coords);
            }
        }

        private void OnTileScavenged(IScavengable tile)
        {
            if (tile is ExpeditionTilerTile expeditionTilerTile)
            {
                expeditionTilerTile.DestroyPois();
                DestroyTilePoi(expeditionTilerTile.Coords);    
            }

            // The handler unsubscribes itself, so it runs at most once per enable.
            tile.OnScavenged -= OnTileScavenged;
        }

        /// <summary>
        /// Chooses the table by ExpeditionGrid.IsInZone. The indexer throws if that table has no
        /// icon for the coordinate, so every caller must pass a coordinate that still has one.
        /// </summary>
        private void DestroyTilePoi(GoogleGeoTileCoordinate coordinate)
        {
            if (ExpeditionGrid.IsInZone(coordinate))
            {
                _poiInZone[coordinate].Destroy();
                _poiInZone.Remove(coordinate);
            }
            else
            {
                _poiOutZone[coordinate].Destroy();
                _poiOutZone.Remove(coordinate);
            }
        }

        private void OnActiveExpedition(bool visibility)
        {
            SetPoiActive(visibility);
        }

        private void OnLayersUpdated(ViewLayersData data)
        {
            var visibility = data.IsLayerGroupActive(ViewLayerGroupId.ScavengeGroup);
            SetPoiVisibility(visibility);
            
            // SetPoiVisibility(true) marks in-zone icons as shown, so OnZoomChange then hides them
            // again unless zoom exceeds MaxCameraY.
            if(visibility)
                OnZoomChange(GameCamera.Active.Zoom);
        }
        
        private void OnZoomChange(float zoom)
        {
            if (zoom > ExpeditionGrid.MaxCameraY)
            {
                // In-zone icons never appear while the scavenge layer group is off, whatever the
                // zoom.
                if(_tilesInZoneIsActive || !ViewLayersController.ViewLayersData.IsLayerGroupActive(ViewLayerGroupId.ScavengeGroup))
                    return;
                SetPoiInZoneVisibility(true);
            }
            else
            {
                if(!_tilesInZoneIsActive)
                    return;
                SetPoiInZoneVisibility(false);
            }
        }

        private void SetPoiVisibility(bool visibility)
        {
            SetPoiOutZoneVisibility(visibility);
            SetPoiInZoneVisibility(visibility);
        }

        /// <summary>
        /// Activation follows the expedition view state and is separate from the visibility set by
        /// layers and zoom.
        /// </summary>
        private void SetPoiActive(bool enable)
        {
            if (enable)
            {
                foreach (var poi in _poiOutZone.Values)
                {
                    poi.Activate();
                }
                foreach (var poi in _poiInZone.Values)
                {
                    poi.Activate();
                }
            }
            else
            {
                foreach (var poi in _poiOutZone.Values)
                {
                    poi.Deactivate();
                }
                foreach (var poi in _poiInZone.Values)
                {
                    poi.Deactivate();
                }
            }
        }

        private void SetPoiInZoneVisibility(bool visibility)
        {
            foreach (var poi in _poiInZone.Values)
            {
                // Null entries are skipped rather than stopping the loop.
                poi?.SetVisibility(visibility);
            }

            _tilesInZoneIsActive = visibility;
        }

        private void SetPoiOutZoneVisibility(bool visibility)
        {
            foreach (var poi in _poiOutZone.Values)
            {
                poi?.SetVisibility(visibility);
            }
        }
    }
}
