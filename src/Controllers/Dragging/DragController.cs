/*
 * Runs one drag gesture from start to drop or cancel. HandleDragBegin shows the drag image, hooks
 * the cursor and panel events that can cancel, blocks item refill for the squads involved and
 * marks the drag active. Whichever of CancelDrag or HandleDragEnd runs first then finishes it, and
 * both are guarded by IsDragging. HandleDragEnd raycasts the UI under the mouse and passes the
 * drag data and hits to the applier made at drag begin, which decides what the drop does.
 */
using System;
using System.Collections.Generic;
using Gameplay.Units;
using GameInput;
using GameInput.Interfaces;
using UI;
using UI.InfoPanels;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Controllers.Dragging
{
    public class DragController
    {
        public event Action OnDragCanceled;
        public bool IsDragging { get; private set; }

        private readonly DragCanvas _dragCanvas;
        private DragData _currentDragData;
        private DragStrategyApplier _dragStrategyApplier;

        private GameCursor _currentCursor;
        private SpecificPanelInfo _sourceInfoPanel;
        private readonly InfoPanelController _infoPanelController;
        private readonly Exchange.ExchangeController _exchangeController;
        private readonly SquadsController _squadsController;

        private readonly PointerEventData _pointerData;
        /// <summary>
        /// Reused on every raycast. RaycastAll clears it before filling, so the returned list holds
        /// valid results only until the next call.
        /// </summary>
        private List<RaycastResult> _results = new List<RaycastResult>();

        private Group _firstSquadInDrag;
        private Group _secondSquadInDrag;

        public DragController(DragCanvas dragCanvas, InfoPanelController infoPanelController, Exchange.ExchangeController exchangeController, SquadsController squadsController)
        {
            _dragCanvas = dragCanvas;
            _infoPanelController = infoPanelController;
            _exchangeController = exchangeController;
            _squadsController = squadsController;
            // Pointer id -1 is Unity's left mouse button id. Only the position is updated for each
            // raycast.
            _pointerData = new PointerEventData(EventSystem.current) { pointerId = -1 };
        }

        public void HandleDragBegin(DragData dragData)
        {
            _currentDragData = dragData;
            _dragCanvas.SetUpDragCursor(dragData);
            _dragCanvas.EnableDragImage();
            // A new applier per drag means each drag starts with fresh applier dictionaries.
            _dragStrategyApplier = new DragStrategyApplier();
            // Cancel hooks attach only when the current cursor is a GameCursor. With any other
            // cursor, only closing the source panel can cancel.
            _currentCursor = CursorsManager.CurrentCursor as GameCursor;
            if (_currentCursor != null)
            {
                _currentCursor.OnReleaseSecondary += CancelDrag;
                _currentCursor.OnDeselect += CancelDrag;
            }

            _sourceInfoPanel = dragData.SourcePanel;
            _infoPanelController.OnCloseOrHidePanel += HandleClosePanel;
            BlockItemsRefill();
            CursorsManager.SetDragState(true);
            IsDragging = true;
        }

        private void HandleClosePanel(SpecificPanelInfo closedPanel)
        {
            // Closing or hiding the panel the drag started from cancels the drag; other panels are
            // ignored.
            if (closedPanel == _sourceInfoPanel)
                CancelDrag();
        }

        /// <summary>
        /// Cancel clears IsDragging, so a later HandleDragEnd does nothing. The cursor and panel
        /// subscriptions are removed here.
        /// </summary>
        private void CancelDrag()
        {
            if (IsDragging == false)
                return;
            IsDragging = false;
            RemoveCancelHooks();
            _dragCanvas.DisableDragImage();
            CursorsManager.SetDragState(false);
            UnblockItemsRefill();
            OnDragCanceled?.Invoke();
        }

        public void HandleDragEnd()
        {
            if (IsDragging == false)
                return;
            // Hooks are removed before the strategy runs, so a cursor or panel event raised during
            // the drop cannot cancel a drag that is already finishing.
            RemoveCancelHooks();
            List<RaycastResult> hoveredResults = GetHoveredObjects();
            _dragCanvas.DisableDragImage();
            CursorsManager.SetDragState(false);
            _dragStrategyApplier.UseDragStrategy(_currentDragData, hoveredResults);
            IsDragging = false;
            UnblockItemsRefill();
        }

        private void RemoveCancelHooks()
        {
            if (_currentCursor != null)
            {
                _currentCursor.OnReleaseSecondary -= CancelDrag;
                _currentCursor.OnDeselect -= CancelDrag;
            }
            _infoPanelController.OnCloseOrHidePanel -= HandleClosePanel;
        }

        private List<RaycastResult> GetHoveredObjects()
        {
            _pointerData.position = Input.mousePosition;
            EventSystem.current.RaycastAll(_pointerData, _results); // getting hovered ui objects
            return _results;
        }

        private void BlockItemsRefill()
        {
            // Refill is blocked only for a single selected squad and for the second squad of an
            // open exchange. With several squads selected, the first branch is skipped.
            if (_squadsController.SelectedSquads.Count == 1)
            {
                _firstSquadInDrag = _squadsController.SelectedSquads[0];
                _firstSquadInDrag.BlockItemRefill();
            }

            if (_exchangeController.SecondSquadInExchange != null)
            {
                _secondSquadInDrag = _exchangeController.SecondSquadInExchange;
                _secondSquadInDrag.BlockItemRefill();
            }
        }

        private void UnblockItemsRefill()
        {
            // Each field is cleared after unblocking, so calling this again does nothing.
            if (_firstSquadInDrag != null)
            {
                _firstSquadInDrag.UnblockItemRefill();
                _firstSquadInDrag = null;
            }
            if (_secondSquadInDrag != null)
            {
                _secondSquadInDrag.UnblockItemRefill();
                _secondSquadInDrag = null;
            }
        }
    }
}
