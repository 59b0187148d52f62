/*
 * Cursor mode for drawing walls with the WallConstructor. Selecting it blocks camera dragging and
 * starts construction with the current draft. Pressing primary freezes the origin point, holding
 * updates the wall and moves the tooltip anchor, and releasing ends the wall and starts a new one.
 * Init must run first so the tooltip and draft are set before OnUpdate uses them. A secondary
 * press returns to the default cursor, and deselection hides the tooltip and ends construction.
 */
using JetBrains.Annotations;
using UI.Tooltips;
using GameInput;
using GameInput.Interfaces;
using UnityEngine;
using Zenject;

namespace Gameplay.Rebuilding.Walls
{
    [UsedImplicitly]
    public class WallCursor : GameCursor, IResettableCursor
    {
        [Inject]
        private readonly WallConstructor _wallConstructor;

        private WallTooltip _wallTooltip;

        private PlaceableObjectDraft _placeableObjectDraft;
        private Vector3 _startingMousePosition;
        /// <summary>
        /// While false, OnUpdate keeps moving the wall's origin with the pointer; it is set on
        /// primary press and cleared on release or reset.
        /// </summary>
        private bool _stopUpdatingOriginPoint = false;

        /// <summary>
        /// Records that a hold happened, so a plain click without a hold neither ends nor restarts
        /// the wall.
        /// </summary>
        private bool _heldPrimary = false;

        internal void Init(PlaceableObjectDraft placeableObjectDraft)
        {
            GetWallTooltip();
            _placeableObjectDraft = placeableObjectDraft;
        }

        private void GetWallTooltip()
        {
            if (_wallTooltip == null)
            {
                // Fetched once and reused on later Init calls.
                _wallTooltip = UI.Tooltips.TooltipManager.Instance.GetTooltipByType<WallTooltip>();
            }
        }

        #region ICursor

        public override void OnPressedSecondary()
        {
            base.OnPressedSecondary();
            Reset();
        }
        
        public void Reset()
        {
            CursorsManager.SelectDefaultCursor();
            _stopUpdatingOriginPoint = false;
        }

        public void ResetWallCursorState()
        {
            _wallConstructor.End(false,false);
        }
        #endregion
       
        public override void OnPressedPrimary()
        {
            base.OnPressedPrimary();
            _stopUpdatingOriginPoint = true;
            _startingMousePosition = Input.mousePosition;
        }
        
        public override void OnUpdate()
        {
            if (!_stopUpdatingOriginPoint)
            {
                _wallConstructor.UpdateOriginPoint();
                _wallConstructor.IsValid();
            }

            _wallTooltip.Show(_placeableObjectDraft.Id, _wallConstructor.WallParts);
        }

        public override void OnHoldPrimary(float holdTime)
        {
            if (IsCursorOverGameObject) return;
            
            base.OnHoldPrimary(holdTime);

            _heldPrimary = true;
            _wallConstructor.Update();

            // The anchor sits on the side opposite the drag: dragging right and up from the press
            // point (Unity screen y grows upward) gives Left_Bottom, and dragging left and down
            // gives Right_Top.
            if (Input.mousePosition.x - _startingMousePosition.x >= 0)
            {
                if (Input.mousePosition.y - _startingMousePosition.y >= 0)
                {
                    _wallTooltip.SetTooltipAnchor(EToolTipCursorAnchor.Left_Bottom);
                }
                else
                {
                    _wallTooltip.SetTooltipAnchor(EToolTipCursorAnchor.Left_Top);
                }
            }
            else
            {
                if (Input.mousePosition.y - _startingMousePosition.y >= 0)
                {
                    _wallTooltip.SetTooltipAnchor(EToolTipCursorAnchor.Right_Bottom);
                }
                else
                {
                    _wallTooltip.SetTooltipAnchor(EToolTipCursorAnchor.Right_Top);
                }
            }
        }

        public override void OnReleasedPrimary(float holdTime)
        {
            base.OnReleasedPrimary(holdTime);

            if (_heldPrimary)
            {
                // The wall is ended with its current validity, then construction restarts with the
                // same draft so another wall can be drawn at once.
                _wallConstructor.End(_wallConstructor.Valid);
                _wallConstructor.Start(_placeableObjectDraft);
            }

            _stopUpdatingOriginPoint = false;
            _heldPrimary = false;
        }

        public override void OnDeselected(ICursor newCursor)
        {
            base.OnDeselected(newCursor);
            _wallTooltip.Hide(true);
            Cameras.GameCamera.Active.UnlockDragging();
            ResetWallCursorState();
        }

        public override void OnSelected()
        {
            base.OnSelected();
            Cameras.GameCamera.Active.BlockDragging();
            _wallConstructor.Start(_placeableObjectDraft);
        }

        public override bool StopUpdateOverUI()
        {
            // While a wall is being constructed this returns false, so updates continue even over
            // UI.
            return !_wallConstructor.Constructing && base.StopUpdateOverUI();
        }
    }
}
