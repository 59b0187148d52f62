/*
 * Fixes the adaptation value from outside through SetAdaptValueToClamp, so dragging only rotates
 * the angle and never changes the amount. Release reports that fixed value, then resets the
 * cursor: it returns to the default cursor, announces deselection and drops the building.
 */
using Gameplay.Buildings;
using UnityEngine;

namespace UI
{
    public class HorizontalAdaptHqCursor : HorizontalAdaptCursor
    {
        /// <summary>
        /// Set only by SetAdaptValueToClamp. ClampAdaptValue also returns it, so any base-class
        /// clamping yields this same value.
        /// </summary>
        private float _clampValue;
        #region Direct calling

        public void SetAdaptValueToClamp(float adaptValue)
        {
            _clampValue = adaptValue;
            Building.BuildingMaterialChanger.SetAdaptationValue(_clampValue, GetDefaultAngle());
        }
        
        #endregion
        
        protected override void ChangeAdaptParams(Vector3 currPosition)
        {
            AdaptValue = _clampValue;
            OnAdaptValueChanged?.Invoke(AdaptValue);
            Building.BuildingMaterialChanger.SetAdaptationValue(AdaptValue, GetAngle(currPosition));
        }

        /// <summary>
        /// Passes the minimum volume through unchanged.
        /// </summary>
        protected override float GetMinAdaptVolume(float minAdaptVolume)
        {
            return minAdaptVolume;
        }

        public override void Reset()
        {
            IsPressed = false;
            GameInput.CursorsManager.SelectDefaultCursor();
            OnPartialCursorDeselected?.Invoke(this);
            // Building is null after reset, so SetBuilding must run again before any call that
            // touches the building.
            Building = null;
        }

        public override void OnReleasedPrimary(float holdTime)
        {
            if (IsLessThanDragTime(holdTime))
            {
                Building.BuildingMaterialChanger.SetAdaptationValue(_clampValue, GetDefaultAngle());
            }
            
            OnAdaptValueChanged?.Invoke(_clampValue);
            // base.OnReleasedPrimary is not called here; the release ends with this Reset instead.
            Reset();
        }

        protected override float ClampAdaptValue(float adaptValue)
        {
            return _clampValue;
        }
    }
}
