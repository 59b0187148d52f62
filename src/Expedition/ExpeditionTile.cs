/*
 * Grid cell on the expedition map UI that turns pointer clicks into tile selection or squad
 * orders. Init places it from its tile coordinate and covers it with fog, and LoadExpeditionTile
 * attaches the data tile. Enable and Disable toggle interaction and raise static events for
 * listeners such as the POI icon manager. A release counts as a click only when no drag was
 * reported and the pointer moved at most MinDragDistance pixels since the press.
 */
using System;
using GameInput;
using Gameplay.Units;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace Expedition
{
    public class ExpeditionTile : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] private UnityEngine.UI.Image image;
        [SerializeField] private ExpeditionTileDebug debug;

        private bool _isInteractionEnabled;
        private bool _isInFog;

        private const float MinDragDistance = 10f;
        private Vector3 _downMousePos = Vector3.zero;

        private SquadsController _squadsController;
        
        public ExpeditionTilerTile TilerTile { get; private set; }
        public bool IsInteractionEnable => _isInteractionEnabled;
        public bool IsInFog => _isInFog;
        
        /// <summary>
        /// Static, so one subscription receives events from every tile instance.
        /// </summary>
        public static event Action<ExpeditionTile> OnEnable;
        public static event Action<ExpeditionTile> OnDisable;
        
        public void LoadExpeditionTile(ExpeditionTilerTile tile)
        {
            TilerTile = tile;
            debug.Load(TilerTile);
        }

        /// <summary>
        /// Must run before any right click, since the squad controller stored here is used there.
        /// </summary>
        public void Init(MapOperator.Runtime.Geography.Coordinates.GoogleGeoTileCoordinate coordinate, SquadsController squadsController)
        {
            _squadsController = squadsController;
            var rectTransform = (RectTransform) transform;
            
            rectTransform.anchoredPosition = ExpeditionGrid.WorldPositionToGridPosition(ExpeditionGrid.TileCoordToWorldPosition(coordinate, false));
            transform.name = coordinate.ToString();

            // On a 3 by 3 map the cell is lifted by two tile resolutions above its grid position.
            if (ExpeditionGrid.MapSize == 3)
            {
                rectTransform.anchoredPosition += Vector2.up * (ExpeditionGrid.TileResolution * 2);
            }
            
            SetFog(true);
        }

        public void Enable()
        {
            _isInteractionEnabled = true;
            OnEnable?.Invoke(this);
        }

        public void Disable()
        {
            _isInteractionEnabled = false;
            OnDisable?.Invoke(this);
        }

        /// <summary>
        /// The overlay image shows the fog, and IsInFog reports the same flag.
        /// </summary>
        public void SetFog(bool active)
        {
            image.enabled = active;
            _isInFog = active;
        }

        public void SetDebug(bool active)
        {
            debug.SetActive(active);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            _downMousePos = Input.mousePosition;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if(eventData.dragging)
                return;
            
            if(Vector3.Distance(_downMousePos, Input.mousePosition) > MinDragDistance)
                return;
            
            // An active exchange cursor takes every click, whatever the button, before selection
            // or orders are considered.
            if(CursorsManager.CurrentCursor is StartExchangeCursor startExchangeCursor)
            {
                startExchangeCursor.SelectExpeditionTile(this);
                return;
            }
            
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                if (TilerTile != null)
                    TilerTile.Select();
            }
            else if (eventData.button == PointerEventData.InputButton.Right){
                // Right clicks do nothing without selected squads. The move is sent only for a
                // loaded, walkable, interaction-enabled tile; otherwise the squad from
                // GetRadioSquad, if any, gives a negative radio reply.
                if (_squadsController.SelectedSquads.Count > 0)
                {
                    if (TilerTile != null && TilerTile.Walkable && _isInteractionEnabled)
                    {
                        _squadsController.MoveSelected(TilerTile);
                    }
                    else
                    {
                        var squad = _squadsController.GetRadioSquad();
                        if(squad != null)
                            squad.Radio.SayNegative();
                    }
                }
            }
            
            _downMousePos = Vector3.zero;
        }
    }
}
