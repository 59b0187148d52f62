/*
 * Lets the player drag out a horizontal adaptation on a building. SetBuilding records the press
 * point and the building's longer bounding-box side. While the button stays held past the drag
 * delay, each update turns the drag distance into a 0–1 adaptation value and a direction angle.
 * That value goes through ClampAdaptValue, is reported through OnAdaptValueChanged and is sent to
 * the building's material changer with the angle. SetBuilding must run before OnUpdate, because it
 * sets both the start point and the length.
 */
using Gameplay.Buildings;
using GameInput;
using GameInput.Interfaces;
using MapOperator.Runtime.Utils.Extensions;
using UnityEngine;
using Utilities.Extensions;
using Zenject;
using Building = Gameplay.Buildings.Building;

namespace UI
{
    public class HorizontalAdaptCursor : PartialAdaptCursor, IResettableCursor
    {
        #region Buildings
        private Vector3 _startPressedPosition;
        /// <summary>
        /// Drag distance at which the adaptation value reaches 1, taken as the larger AABB side;
        /// for example, an 8 by 12 footprint gives 12.
        /// </summary>
        private float _lenght;
        
        public override void SetBuilding(Building building, float minAdaptVolume, float minStartDragTime, bool isExtraAdapt)
        {
            base.SetBuilding(building, minAdaptVolume, minStartDragTime, isExtraAdapt);
            // The press position captured here is the fixed origin for both the drag distance and
            // the drag angle until the next SetBuilding.
            _startPressedPosition = GameCursor.GetWorldMousePosition();
            var aabb = building.RawBuilding.AABB;
            _lenght = Mathf.Max(aabb.width, aabb.height);
            Building.BuildingMaterialChanger.SetAdaptationStyle(AdaptationStyle.Horizontal);
            Building.BuildingMaterialChanger.SetLength(_lenght);
        }

        public override void OnReleasedPrimary(float holdTime)
        {
            // A short click skips dragging and applies the current value with the foundation-based
            // angle instead of a drag direction.
            if (IsLessThanDragTime(holdTime))
            {
                Building.BuildingMaterialChanger.SetAdaptationValue(AdaptValue, GetDefaultAngle());
            }

            base.OnReleasedPrimary(holdTime);
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            // Dragging only takes effect once MinStartDragTimer has dropped below zero, so a brief
            // press never changes the value.
            if (IsPressed && MinStartDragTimer < 0)
            {
                var currPosition = GameCursor.GetWorldMousePosition();
                ChangeAdaptParams(currPosition);
            }
        }

        protected virtual void ChangeAdaptParams(Vector3 currPosition)
        {
            var deltaPosition = (currPosition - _startPressedPosition).magnitude;
            // InverseLerp clamps to 0..1: with a length of 12, a 3-unit drag gives 0.25 and a
            // 20-unit drag gives 1. A zero length yields 0.
            AdaptValue = Mathf.InverseLerp(0f, _lenght, deltaPosition);
            AdaptValue = ClampAdaptValue(AdaptValue);
            OnAdaptValueChanged?.Invoke(AdaptValue);
            Building.BuildingMaterialChanger.SetAdaptationValue(AdaptValue, GetAngle(currPosition));
        }

        protected float GetAngle(Vector3 currentPosition)
        {
            var vector2 = currentPosition.ToVector2XZ() - _startPressedPosition.ToVector2XZ();
            // The angle is measured on the ground plane (X and Z), counter-clockwise from up, then
            // shifted by 90: a drag toward +X gives 0 and a drag toward +Z gives 90.
            return Vector2.SignedAngle(Vector2.up, vector2) + 90f;
        }

        protected float GetDefaultAngle()
        {
            var foundationPolygon = Building.RawBuilding.Data.UnitySpacePosition.FoundationPolygon;
            // The midpoint of the longest diagonal serves as the pivot, and the half-diagonal from
            // it gives the direction.
            foundationPolygon.LongestDiagonal(out _, out var first, out var last);
            var center = Vector3.Lerp(first, last, 0.5f);
            // Vector2.Angle is unsigned, so the result lies between 0 and 180 whichever way the
            // diagonal points.
            return Vector2.Angle((first - center).ToVector2XY(), Vector2.right);
        }
        #endregion
    }
}
