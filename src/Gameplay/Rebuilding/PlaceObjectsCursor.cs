/*
 * Cursor for placing single objects. When selected, it blocks camera dragging, takes a new object
 * from the retrieve delegate and shows the construction tooltip. Each update moves the object to
 * the mouse, or, while the primary button is held, rotates it to face the mouse around the press
 * point. Validity is checked every frame and shown through the object's Markable. A valid release
 * places the object and fetches the next one. An invalid release or a secondary press releases the
 * object unplaced and returns to the default cursor. Init must be called before the cursor is
 * selected.
 */
using System;
using Cameras;
using Gameplay.Rebuilding.Walls;
using GameInput;
using GameInput.Interfaces;
using MapOperator.Runtime.Utils.Extensions;
using UI.Tooltips;
using UI.ToolTipUIType;
using Utilities;
using Utilities.Extensions;

namespace Gameplay.Rebuilding
{
    using JetBrains.Annotations;
    using UnityEngine;

    public class PlaceObjectsCursor : GameCursor, IResettableCursor
    {
        /// <summary>
        /// Called for every new object, both on selection and after each successful placement.
        /// </summary>
        private Func<IPlaceableValidateableCursor> _retrieveObject;
        private AdaptBuildOnMapTooltip _adaptBuildOnMapTooltip;
        
        private IPlaceableValidateableCursor _placeableCursorUser;
        private PlaceableObjectDraft _placeableObjectDraftTypeToAdapt;
        private PlaceableObjectRotator _placeableObjectRotator;

        /// <summary>
        /// True between primary press and release. While set, the position stays at _origin and
        /// mouse movement only rotates the object.
        /// </summary>
        private bool _changingPosBlocked;
        private Vector3 _origin;

        /// <summary>
        /// Raised only for the duration of the retrieve call after a placement, so code running
        /// inside that call can tell it apart from the creation done on selection.
        /// </summary>
        public static bool CanPrintLog;

        public IPlaceableValidateableCursor PlacedObject
        {
            get { return _placeableCursorUser; }
        }

        public PlaceableObjectDraft PlaceableObjectDraftTypeToAdapt => _placeableObjectDraftTypeToAdapt;

        public void Init(Func<IPlaceableValidateableCursor> retrieveObject, PlaceableObjectDraft placeableObjectDraft, PlaceableObjectRotator placeableObjectRotator)
        {
            _retrieveObject = retrieveObject;
            _placeableObjectDraftTypeToAdapt = placeableObjectDraft;
            _placeableObjectRotator = placeableObjectRotator;
        }

        public override void OnSelected()
        {
            GameCamera.Active.BlockDragging();
            CreateNewObject(false);
        
            _adaptBuildOnMapTooltip = TooltipManager.Instance.GetTooltipByType<AdaptBuildOnMapTooltip>();
            _adaptBuildOnMapTooltip.ShowConstruction(_placeableObjectDraftTypeToAdapt, 1);
        }

        public override void OnDeselected(ICursor newCursor)
        {
            base.OnDeselected(newCursor);
            GameCamera.Active.UnlockDragging();
            _changingPosBlocked = false;

            if (!_placeableCursorUser.IsNull())
            {
                _placeableCursorUser.OnCursorReleased(false);
                _placeableCursorUser = null;
            }
        
            _adaptBuildOnMapTooltip.Hide(true);
        }

        public override void OnUpdate()
        {
            Vector3 mousePosition = GameCamera.Active.GetMousePositionInWorldSpace();

            if (_changingPosBlocked)
            {
                // The rotation is the yaw of the direction from the press point to the mouse on
                // the XZ plane, so the object turns to face the cursor.
                _placeableCursorUser.SetRotation(_origin.ToVector2XZ().LookAt(mousePosition.ToVector2XZ()).eulerAngles.y);
            }
            else
            {
                // The origin follows the mouse until the primary button is pressed, leaving it at
                // the press spot for the rotation step.
                _origin = mousePosition;
                _placeableCursorUser.SetPosition(mousePosition);
            }

            HandleCreateObjectValidation();
        }

        protected void HandleCreateObjectValidation()
        {
            if (IsCreateObjectValid())
            {
                MarkCreateObjectValid();
                return;
            }

            MarkCreateObjectInvalid();
        }

        private void MarkCreateObjectInvalid()
        {
            // The cursor itself is the blocker key. Other blockers in the object's Markable still
            // keep it invalid after this cursor marks it valid.
            _placeableCursorUser.Markable.MarkInvalid(this);
        }

        private void MarkCreateObjectValid()
        {
            _placeableCursorUser.Markable.MarkValid(this);
        }

        private bool IsCreateObjectValid()
        {
            return _placeableCursorUser.IsInValidPosition();
        }

        public override void OnReleasedPrimary(float holdTime)
        {
            _changingPosBlocked = false;

            // Releasing over UI only unfreezes the position; nothing is placed or reset.
            if (IsCursorOverGameObject)
            {
                return;
            }

            // An invalid release cancels placement and leaves this cursor entirely, not just this
            // one object.
            if (!IsCreateObjectValid())
            {
                Reset();
                return;
            }

            HandleCreateObjectValidation();
            _placeableCursorUser.OnCursorReleased(true);
            // A fresh object is fetched at once so the player can keep placing without reselecting
            // the cursor.
            CreateNewObject(true);
        }

        public override void OnPressedSecondary()
        {
            base.OnPressedSecondary();
            Reset();
        }

        public override void OnPressedPrimary()
        {
            base.OnPressedPrimary();

            _changingPosBlocked = true;
        }

        private void CreateNewObject(bool canPrintLog)
        {
            CanPrintLog = canPrintLog;
            _placeableCursorUser = _retrieveObject.Invoke();
            CanPrintLog = false;
            // The cast yields null when the retrieved object is not a PlaceableObject, and the
            // rotator receives that null.
            _placeableObjectRotator.SetPlaceableObject(_placeableCursorUser as PlaceableObject);
        }

        /// <summary>
        /// The object is released unplaced and nulled before the default cursor is selected. If
        /// that selection deselects this cursor, the check in OnDeselected then skips releasing it
        /// a second time.
        /// </summary>
        public void Reset()
        {
            if (!_placeableCursorUser.IsNull())
            {
                _placeableCursorUser.OnCursorReleased(false);
                _placeableCursorUser = null;
            }

            _changingPosBlocked = false;
            _placeableObjectRotator?.Clear();
            CursorsManager.SelectDefaultCursor();
        }
    }
}
