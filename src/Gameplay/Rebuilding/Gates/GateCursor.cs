/*
 * Placement cursor that snaps a gate onto the nearest wall. Each update it gathers walls within
 * the gate's half-size box around the mouse; holding Alt clears that list for free placement. It
 * then positions the gate so it starts at the closest point on the closest wall, rotated to match
 * that wall. Pressing while on a wall sets _blocked, which freezes snapping. Dragging at least 1
 * unit then pivots the gate around the snap point toward the mouse. Release or deselection clears
 * the state.
 */
using Cameras;
using GameInput.Interfaces;
using Gameplay.Rebuilding.Walls;
using MapOperator.Runtime.Utils.Extensions;
using MapOperator.Runtime.Utils.Geometry;
using UnityEngine;
using Utilities.Extensions;
using Zenject;

namespace Gameplay.Rebuilding.Gates
{
    public class GateCursor : PlaceObjectsCursor
    {
        private readonly System.Collections.Generic.List<Wall> _closeWalls = new System.Collections.Generic.List<Wall>();

        private bool _blocked;
        private Vector3 _closestPoint;
        private Vector3 _originMousePosition;

        public override void OnPressedPrimary()
        {
            base.OnPressedPrimary();
            var gate = (Gate)PlacedObject;
            _originMousePosition = GameCamera.Active.GetMousePositionInWorldSpace();

            // Only a press made while snapped to a wall enters the pivot mode handled in
            // OnHoldPrimary.
            if (!gate.PlacedOnWall.IsNull())
                _blocked = true;

        }

        public override void OnReleasedPrimary(float holdTime)
        {
            base.OnReleasedPrimary(holdTime);
            ResetValues();
        }
        
        public override void OnHoldPrimary(float holdTime)
        {
            base.OnHoldPrimary(holdTime);

            if (!_blocked)
                return;
            
            var gate = (Gate)PlacedObject;
            var mousePos = GameCamera.Active.GetMousePositionInWorldSpace();

            if ((_originMousePosition - mousePos).magnitude < 1f || !_blocked)
                return;

            // The stored origin is moved to infinity, so the 1-unit drag threshold passes on every
            // later hold frame.
            _originMousePosition = Vector3.positiveInfinity * 0.5f;
            var dirToCenter = (_closestPoint - mousePos).normalized;
            var offsest = dirToCenter * 1.03f;
            // The gate centre is placed toward the mouse at 1.03 times half its width from the
            // snap point. For example, size.x 4 puts it 2.06 units away.
            PlacedObject.SetPosition(_closestPoint - offsest * (gate.BoxCollider.size.x * 0.5f));
            // LookAt gives the heading from the snap point to the mouse, and the extra -90° turn
            // lines the gate's width axis up with that heading.
            PlacedObject.SetRotation((_closestPoint.LookAt(mousePos) * Quaternion.Euler(0f, -90f, 0f)).eulerAngles.y);
            HandleCreateObjectValidation();
        }

        public override void OnDeselected(ICursor newCursor)
        {
            base.OnDeselected(newCursor);
            ResetValues();
        }

        public override void OnUpdate()
        {
            var mousePos = GameCamera.Active.GetMousePositionInWorldSpace();
            var gate = (Gate)PlacedObject;

            if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt))
            {
                _closeWalls.Clear();
            }
            else
            {
                Wall.GetWallsInRange(
                    mousePos, 
                    gate.BoxCollider.size * 0.5f,
                    gate.transform.rotation,
                    _closeWalls);
            }

            // The wall list stays fresh while blocked, but position and rotation are left to
            // OnHoldPrimary.
            if (_blocked)
                return;

            if (_closeWalls.Count == 0)
            {
                gate.PlacedOnWall = null;
                // Base cursor movement runs only when no wall is near; otherwise snapping below
                // replaces it.
                base.OnUpdate();

                return;
            }

            Wall closestWall = null;
            _closestPoint = Vector3.zero;
            var closestDistance = float.PositiveInfinity;

            foreach (var wall in _closeWalls)
            {
                var closestPointOnSegment = Closest.PointSegment(mousePos, wall.Segment);
                var distance = (mousePos - closestPointOnSegment).sqrMagnitude;

                if (closestDistance > distance)
                {
                    closestWall = wall;
                    closestDistance = distance;
                    _closestPoint = closestPointOnSegment;
                }
            }

            gate.PlacedOnWall = closestWall;
            var dirToCenter = -closestWall.Segment.Direction;
            // Moving half the gate width along the wall direction puts the gate's start at the
            // snap point. For example, with a 4-wide gate the centre lies 2 units further along
            // the wall.
            gate.SetPosition(_closestPoint - dirToCenter * (((Gate)PlacedObject).BoxCollider.size.x * 0.5f));
            gate.SetRotation(closestWall.transform.rotation.eulerAngles.y);
            HandleCreateObjectValidation();
        }

        private void ResetValues()
        {
            _blocked = false;
            _closestPoint = Vector3.zero;
        }

        public override bool StopUpdateOverUI()
        {
            return false;
        }
    }
}
