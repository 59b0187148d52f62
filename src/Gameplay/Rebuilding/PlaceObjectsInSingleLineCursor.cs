/*
 * Runs a cursor that lays copies of a placeable object in a straight row, from a clicked origin
 * toward the mouse. Before the primary button is pressed, a single preview follows the mouse.
 * Pressing fixes the origin, and each update then resizes the preview list to fit the drag length,
 * spaces the previews along the drag and turns them to face it. On release, the whole row is
 * placed only if every preview reports a valid position; otherwise it is discarded and one new
 * preview starts. A rotator forwards rotate input here as an extra yaw, which is applied both to
 * each preview's facing and to the row direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cameras;
using GameInput;
using GameInput.Interfaces;
using MapOperator.Runtime.Utils.Extensions;
using MapOperator.Runtime.Utils.Geometry;
using UI.Tooltips;
using UI.ToolTipUIType;
using UnityEngine;

namespace Gameplay.Rebuilding
{
    public class PlaceObjectsInSingleLineCursor : GameCursor, IResettableCursor
    {
        /// <summary>
        /// Degrees per second, because the rotate methods multiply it by Time.deltaTime each time
        /// they are called.
        /// </summary>
        private const int RotateVelocity = 100;
        
        /// <summary>
        /// Live previews in row order; element 0 is the one that sits on the origin.
        /// </summary>
        private List<ISingleLinePlaceableCursorUser> _createObjects;
        /// <summary>
        /// Factory called once for every preview added, both by StartPlacing and when a row grows.
        /// </summary>
        private Func<ISingleLinePlaceableCursorUser> _createObject;
        private PlaceableObjectDraft _placeableObjectDraft;
        
        private Vector3 _objectsRotation;
        /// <summary>
        /// Footprint of one object plus spacing, measured once in OnSelected; its x component is
        /// the step used to count objects along a drag.
        /// </summary>
        private Vector3 _objectsSize;
        private Vector3 _spacing;

        private AdaptBuildOnMapTooltip _adaptBuildOnMapTooltip;
        private PlaceableObjectRotator _placeableObjectRotator;
        /// <summary>
        /// True while the origin tracks the mouse, that is, before a primary press and again after
        /// every StartPlacing.
        /// </summary>
        private bool _updateOrigin = true;
        private Vector3 _mousePosition;
        private Vector3 _origin;
        /// <summary>
        /// Extra yaw in degrees from rotate input; Reset sets it back to zero.
        /// </summary>
        private float _additionalRotation;

        public Action OnReset;
        
        /// <summary>
        /// Must run before OnSelected, which relies on the list and factory set here. Registering
        /// with the rotator clears whatever target it held before.
        /// </summary>
        public void Init(Func<ISingleLinePlaceableCursorUser> createObject, Vector3 spacing, 
            PlaceableObjectDraft placeableObjectDraft,
            PlaceableObjectRotator placeableObjectRotator)
        {
            _createObjects = new List<ISingleLinePlaceableCursorUser>();
            _createObject = createObject;
            _placeableObjectDraft = placeableObjectDraft;
            _spacing = spacing;
            _placeableObjectRotator = placeableObjectRotator;
            _placeableObjectRotator.SetSingleLineCursor(this);
        }

        public override void OnSelected()
        {
            GameCamera.Active.BlockDragging();
            ISingleLinePlaceableCursorUser cursorUser = StartPlacing();
            // Size is taken from the first preview only, and later rows reuse it for spacing.
            _objectsSize = cursorUser.Size.size.ToVector3XZ() + _spacing;
            // This yaw is given to previews created mid-drag; RotateObjectsInMouseDirection
            // overwrites it in the same update.
            _objectsRotation = cursorUser.GetRotation();
            _adaptBuildOnMapTooltip = TooltipManager.Instance.GetTooltipByType<AdaptBuildOnMapTooltip>();
            _adaptBuildOnMapTooltip.ShowConstruction(_placeableObjectDraft, 1);
        }
        
        public override void OnDeselected(ICursor newCursor)
        {
            base.OnDeselected(newCursor);
            GameCamera.Active.UnlockDragging();
            _adaptBuildOnMapTooltip.Hide(true);
            // Passing false releases every preview without placing any of them.
            CallCursorReleasedOnCreateObjects(false);
        }
        
        public override void OnUpdate()
        {
            _mousePosition = GameCamera.Active.GetMousePositionInWorldSpace();
            
            // Before a press only the first preview moves; after it, the whole row is rebuilt from
            // the fixed origin every update.
            if (_updateOrigin)
            {
                _origin = _mousePosition;
                _createObjects[0].SetPosition(_mousePosition);
                _createObjects[0].SetRotation(_additionalRotation);
            }
            else
            {
                HandleObjectsCreating();
                RotateObjectsInMouseDirection();    
            }
            
            // Runs every update, so the valid and invalid marks always match the current
            // positions.
            HandleCreateObjectsValidation();
        }

        private void HandleCreateObjectsValidation()
        {
            if (AreCreateObjectsValid())
            {
                MarkCreateObjectsValid();
                return;
            }

            MarkCreateObjectsInvalid();
        }

        private void MarkCreateObjectsInvalid()
        {
            foreach (ISingleLinePlaceableCursorUser createObject in _createObjects)
            {
                createObject.Markable.MarkInvalid(this);   
            }
        }

        private void MarkCreateObjectsValid()
        {
            foreach (ISingleLinePlaceableCursorUser createObject in _createObjects)
            {
                createObject.Markable.MarkValid(this);    
            }
        }

        private void HandleObjectsCreating()
        {
            Segment3 segment3 = new Segment3(_origin, _mousePosition);
            // Example: a 7.4 unit drag with a step of 2.5 gives 2.96, which rounds to 3 objects; a
            // 1.2 unit drag gives 0.48, which rounds to 0 and is raised to 1 on the next line.
            int wallsCount = Mathf.RoundToInt(segment3.Length / _objectsSize.x);
            wallsCount = wallsCount == 0 ? 1 : wallsCount;
            UpdateObjectsAmount(wallsCount);

            var position = GetObjectsPositions(segment3, wallsCount);
            UpdateObjectsPositions(position);
        }

        private List<Vector3> GetObjectsPositions(Segment3 segment3, int objectsAmount)
        {
            List<Vector3> positions = new List<Vector3>(); 
            // The drag direction is turned by the extra yaw about Y, then scaled per axis by the
            // object size, so x steps use size.x and z steps use size.z. Object i sits at origin
            // plus i times this vector.
            Vector3 direction = Vector3.Scale(Quaternion.AngleAxis(_additionalRotation, Vector3.up) * segment3.Direction, _objectsSize);
            
            for (var i = 0; i < objectsAmount; i++)
            {
                Vector3 position = _origin + i * direction;
                positions.Add(position);
            }

            return positions;
        }

        private void UpdateObjectsAmount(int objectsCount)
        {
            // Either releases the last preview unplaced or appends a new one, one step per pass,
            // until the count matches. The tooltip is refreshed with the target count on every
            // pass.
            while (_createObjects.Count != objectsCount)
            {
                if (_createObjects.Count >= objectsCount)
                {
                    _createObjects[_createObjects.Count - 1].OnCursorReleased(false);
                    _createObjects.RemoveAt(_createObjects.Count - 1);
                }
                else
                {
                    ISingleLinePlaceableCursorUser createElement = 
                        _createObject.Invoke();
                    _createObjects.Add(createElement);
                    createElement.SetRotation(_objectsRotation.y);
                }
                
                _adaptBuildOnMapTooltip.ShowConstruction(_placeableObjectDraft, objectsCount);
            }
        }
        
        private void UpdateObjectsPositions(IList<Vector3> position)
        {
            if (position.Count == 0)
                return;
            
            // Guards against a size mismatch; HandleObjectsCreating calls UpdateObjectsAmount
            // first, so the counts match on that path.
            if (position.Count != _createObjects.Count)
                throw new ArgumentException($"Created objects count don't match given positions", position.ToString());

            for (var i = 0; i < _createObjects.Count; i++)
            {
                _createObjects[i].SetPosition(position[i]);
            }
        }

        private void RotateObjectsInMouseDirection()
        {
            foreach (ISingleLinePlaceableCursorUser createObject in _createObjects)
            {
                // Every preview gets the same yaw: the XZ angle from the origin toward the mouse,
                // plus the extra rotation.
                createObject.SetRotation(_origin.ToVector2XZ().LookAt(_mousePosition.ToVector2XZ()).eulerAngles.y + _additionalRotation);     
            }
        }

        public override void OnPressedPrimary()
        {
            // Freezes the origin at the mouse position from the last update.
            _updateOrigin = false;
        }

        public override void OnReleasedPrimary(float holdTime)
        {
            base.OnReleasedPrimary(holdTime);
            
            // Placement is attempted only if a press fixed the origin.
            if (_updateOrigin == false)
                HandlePlacingObjects();
            
            // Resets the tooltip to one object, matching the single preview that the placement
            // paths leave behind.
            _adaptBuildOnMapTooltip.ShowConstruction(_placeableObjectDraft, 1);
        }

        public override void OnPressedSecondary()
        {
            base.OnPressedSecondary();
            Reset();
        }

        private void HandlePlacingObjects()
        {
            // Placement is all or nothing: a single invalid preview discards the entire row.
            if (AreCreateObjectsValid())
            {
                PlaceObjects();
            }
            else
            {
                CallCursorReleasedOnCreateObjects(false);
                // Restarts with one preview that follows the mouse again.
                StartPlacing();
            }
        }

        private bool AreCreateObjectsValid()
        {
            bool validPosition = true;
            
            foreach (ISingleLinePlaceableCursorUser createObject in _createObjects)
            {
                if (createObject.IsInValidPosition() == false)
                {
                    validPosition = false;
                    break;
                }
            }

            return validPosition;
        }

        private void PlaceObjects()
        {
            CallCursorReleasedOnCreateObjects(true);
        }
        
        private void CancelPlacingObjects()
        {
            CallCursorReleasedOnCreateObjects(false);
            CursorsManager.SelectDefaultCursor();
        }

        /// <summary>
        /// With true, a fresh preview is started right away. With false, no preview is left, and
        /// the caller either starts one or switches cursor.
        /// </summary>
        private void CallCursorReleasedOnCreateObjects(bool placeObjects)
        {
            foreach (ISingleLinePlaceableCursorUser createObject in _createObjects)
            {
                createObject.OnCursorReleased(placeObjects);
            }
            
            _createObjects.Clear();

            if (placeObjects)
            {
                StartPlacing();
            }
        }

        private ISingleLinePlaceableCursorUser StartPlacing()
        {
            ISingleLinePlaceableCursorUser element = _createObject.Invoke();
            _createObjects.Add(element);
            _updateOrigin = true;
            
            return element;
        }

        /// <summary>
        /// Clearing the rotator drops this cursor as its target before the default cursor is
        /// selected.
        /// </summary>
        public void Reset()
        {
            _additionalRotation = 0;
            _placeableObjectRotator.Clear();
            CancelPlacingObjects();
        }

        public override bool StopUpdateOverUI()
        {
            // While a row is being dragged, updates keep running even when the pointer is over UI.
            if (_updateOrigin == false)
                return false; 

            return base.StopUpdateOverUI();
        }

        /// <summary>
        /// Left turns increase the angle and right turns decrease it, by RotateVelocity times the
        /// frame time.
        /// </summary>
        public void RotateLeft()
        {
            _additionalRotation += RotateVelocity * Time.deltaTime;
        }

        public void RotateRight()
        {
            _additionalRotation -= RotateVelocity * Time.deltaTime;
        }
    }
}
