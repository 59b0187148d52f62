/*
 * Creates expedition tile UI objects on an 11×11 block of zoom-15 tiles around the grid's center
 * tile and keeps the in-range ones in a dictionary keyed by coordinate. Antenna radius changes
 * enable or disable those stored tiles by distance. Each frame it tracks the tile under the mouse
 * and switches the UI GraphicRaycaster off when the game cursor is over an object or the mouse is
 * over a zone tile. LoadTiles must run before GetTile, SetTilesDebug or any radius change, because
 * until then the dictionary is null.
 */
using System.Collections.Generic;
using System.Linq;
using Controllers;
using Controllers.Time;
using Expedition.Markers;
using GameInput;
using Gameplay.Units;
using MapOperator.Runtime.Geography.Coordinates;
using MapOperator.Runtime.TileSelector;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace Expedition
{   
    public class ExpeditionTilesInteraction : MonoBehaviour
    {
        /// <summary>
        /// Holds only tiles inside expedition range; zone tiles and out-of-range tiles are absent.
        /// </summary>
        public IReadOnlyDictionary<GoogleGeoTileCoordinate, ExpeditionTile> Tiles => _tiles;
        

        [Inject] private SquadsController _squadsController;

        [SerializeField] private ExpeditionTile expeditionTilePrefab;
        [SerializeField] private Transform container;
        private ExpeditionGridController _gridController;

        /// <summary>
        /// The geo coordinate below is rebuilt only when this grid coordinate changes.
        /// </summary>
        private Vector2Int _currentTileOnMouseCoord = Vector2Int.zero;
        
        private GoogleGeoTileCoordinate _currentTileOnMouse;
        private ExpeditionTilerTile _currentSelectedTile;
        private Vector3 _lastClickMousePosition;
        private GraphicRaycaster _graphicRaycaster;
        private Dictionary<GoogleGeoTileCoordinate, ExpeditionTile> _tiles;

        /// <summary>
        /// Expects ExpeditionGridController and GraphicRaycaster on the same GameObject. The static
        /// antenna subscription is removed in OnDestroy.
        /// </summary>
        private void Awake()
        {
            _gridController = GetComponent<ExpeditionGridController>();
            _graphicRaycaster = GetComponent<GraphicRaycaster>();
            Antenna.OnRadiusChanged += UpdateRadioRadius;
        }


        /// <summary>
        /// Any coordinate not stored by LoadTiles logs an error and yields null.
        /// </summary>
        public ExpeditionTile GetTile(GoogleGeoTileCoordinate coordinate)
        {
            if (_tiles.Keys.Contains(coordinate))
            {
                
                return _tiles[coordinate];
            }
            
            Debug.LogError("Can not get expedition tile " + coordinate);

            return null;
        }

        
        private void OnDestroy()
        {
            Antenna.OnRadiusChanged -= UpdateRadioRadius;
        }

        /// <summary>
        /// A tile whose pivot lies at or within the radius of the antenna is enabled; radius 100
        /// and distance 100 still enables. State is switched only when it differs.
        /// </summary>
        private void UpdateRadioRadius(float radius)
        {
            foreach (ExpeditionTile tile in _tiles.Values)
            {
                if (Vector3.Distance(tile.TilerTile.Pivot, Antenna.antenaPosition) <= radius)
                {
                    if (!tile.IsInteractionEnable)
                    {
                        tile.Enable();
                    }
                }
                else if (tile.IsInteractionEnable)
                {
                    tile.Disable();
                }
            }
        }

        /// <summary>
        /// The zone check runs after the cursor check, so a zone tile under the mouse always
        /// disables the raycaster.
        /// </summary>
        private void Update()
        {
            if (!ExpeditionView.Active)
            {
                return;
            }

            Vector2Int coord = _gridController.GetCurrentTileCoordinatesUnderMouse(15);

            if (_currentTileOnMouseCoord != coord)
            {
                _currentTileOnMouseCoord = coord;
                _currentTileOnMouse =
                    new GoogleGeoTileCoordinate(_currentTileOnMouseCoord.x, _currentTileOnMouseCoord.y,
                        15);
            }

            if (CursorsManager.CurrentCursor is GameCursor gameCursor)
            {
                _graphicRaycaster.enabled = !gameCursor.HaveObjectUnderPoint();
            }

            if (ExpeditionGrid.IsInZone(_currentTileOnMouse))
            {
                _graphicRaycaster.enabled = false;
            }
        }

        /// <summary>
        /// With center tile (100, 200) the start is (95, 205), covering Tx 95–105 and Ty 205 down
        /// to 195. Zone tiles get no object at all. Out-of-range tiles are instantiated and
        /// initialized but receive no tiler tile and are not stored.
        /// </summary>
        public void LoadTiles()
        {
            var startTileCoordinates = new GoogleGeoTileCoordinate(ExpeditionGrid.CenterTile.Tx - 5,
                ExpeditionGrid.CenterTile.Ty + 5, 15);
            _tiles = new Dictionary<GoogleGeoTileCoordinate, ExpeditionTile>(_gridController.AllExpeditionTiles.Count);

            for (var i = 0; i < 11; i++)
            {
                for (var j = 0; j < 11; j++)
                {
                    //Advance to "east"
                    var coordinate = new GoogleGeoTileCoordinate(startTileCoordinates.Tx + i,
                        startTileCoordinates.Ty - j, 15);
                    if (ExpeditionGrid.IsInZone(coordinate))
                    {
                        continue;
                    }

                    ExpeditionTile expeditionTile = Instantiate(expeditionTilePrefab, container);

                    if (ExpeditionGrid.IsInExpeditionRange(coordinate))
                    {
                        // Matches the grid tile by coordinate; the as cast gives null if that tile
                        // is not an ExpeditionTilerTile.
                        ExpeditionTilerTile tile = _gridController.ExpeditionGridTiles
                            .Find(p => p.Coords.Equals(coordinate)) as ExpeditionTilerTile;
                        expeditionTile.LoadExpeditionTile(tile);
                        _tiles.Add(coordinate, expeditionTile);
                    }

                    expeditionTile.Init(coordinate, _squadsController);
                }
            }
        }
        

        /// <summary>
        /// Reaches only the stored, in-range tiles.
        /// </summary>
        public void SetTilesDebug(bool value)
        {
            foreach (ExpeditionTile tile in _tiles.Values)
            {
                tile.SetDebug(value);
            }
        }
    }
}
