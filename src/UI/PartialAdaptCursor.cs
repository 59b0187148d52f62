/*
 * Abstract cursor for adapting a selected building fully or partly, depending on how long the
 * primary button is held. SetBuilding arms it with the building, the volume floor and the drag
 * time; OnUpdate counts the drag timer down, and a release while time remains raises the static
 * full-adapt event, otherwise the partial one. A secondary press cancels instead. Each of these
 * paths ends in Reset, which reports the final value, switches back to the default cursor and
 * notifies deselection.
 */
using System;
using Gameplay.Buildings;
using GameInput;
using UnityEngine;

namespace UI
{
    public abstract class PartialAdaptCursor : GameCursor
    {
        /// <summary>
        /// Static, so subscribers hear from every cursor of this type.
        /// </summary>
        public static event Action<Building> OnStartFullAdaptBigBuildingByOneClick;
        public static event Action<Building> OnStartPartialAdaptation;

        public Action<PartialAdaptCursor> OnPartialCursorDeselected;

        protected float MinAdaptVolume;
        
        public Action<float> OnAdaptValueChanged;
        protected bool IsPressed = false;

        public bool IsAdaptationCanceled { get; protected set; }

        public Building Building { get; protected set; }
        public float AdaptValue { get; protected set; }
        public bool IsExtraAdapt { get; protected set; }

        protected float MinStartDragTimer;

        public virtual void SetBuilding(Building building, float minAdaptVolume, float minStartDragTime,
            bool isExtraAdapt)
        {
            IsPressed = true;
            Building = building;
            
            Building.BuildingMaterialChanger.SetShowingAdaptationProgress(true);
            IsAdaptationCanceled = false;
            MinAdaptVolume = minAdaptVolume;
            MinStartDragTimer = minStartDragTime;
            IsExtraAdapt = isExtraAdapt;
            AdaptValue = 1f;
            
            Building.BuildingMaterialChanger.SetAdaptationCompleted(false);
            
            if (isExtraAdapt)
            {
                // Extra adaptation can only grow from what is already adapted: with
                // CurrentPartialValue 0.4 and Volume 1000, the floor becomes 400 and the value
                // starts at 0.4.
                MinAdaptVolume = building.PartialBuildingHandler.CurrentPartialValue * building.Volume;
                AdaptValue = building.PartialBuildingHandler.CurrentPartialValue;
            }
        }
        
        public override void OnUpdate()
        {
            base.OnUpdate();
            MinStartDragTimer -= Time.deltaTime;
        }

        protected virtual float GetMinAdaptVolume(float minAdaptVolume)
        {
            return Building.PartialBuildingHandler.MinVolume;
        }
        
        public override void OnPressedPrimary()
        {
            base.OnPressedPrimary();
            AdaptValue = 1f;
            
            OnAdaptValueChanged?.Invoke(AdaptValue);
        }

        public override void OnReleasedPrimary(float holdTime)
        {
            base.OnReleasedPrimary(holdTime);

            if (IsLessThanDragTime(holdTime))
            {
                AdaptValue = 1f;
                OnAdaptValueChanged?.Invoke(AdaptValue);
                
                OnStartFullAdaptBigBuildingByOneClick?.Invoke(Building);
            }
            else
            {
                OnStartPartialAdaptation?.Invoke(Building);
            }
            
            Reset();
        }

        /// <summary>
        /// Decides by the countdown set in SetBuilding and reduced in OnUpdate, not by the holdTime
        /// argument.
        /// </summary>
        protected bool IsLessThanDragTime(float holdTime)
        {
            return MinStartDragTimer > 0;
        }

        public override void OnPressedSecondary()
        {
            base.OnPressedSecondary();
            IsAdaptationCanceled = true;

            Reset();
        }

        public override bool StopUpdateOverUI()
        {
            return false;
        }

        public virtual void Reset()
        {
            // The value is reported before Building is cleared.
            OnAdaptValueChanged?.Invoke(AdaptValue);
            Building = null;
            
            IsPressed = false;
            
            CursorsManager.SelectDefaultCursor();
            
            OnPartialCursorDeselected?.Invoke(this);
        }

        protected virtual float ClampAdaptValue(float adaptValue)
        {
            // Example: with Volume 1000, MinAdaptVolume 400 and a requested 0.25, max(250, 400) is
            // 400, which comes back as 0.4.
            float volume = Mathf.Max(adaptValue * Building.Volume, MinAdaptVolume);

            return VolumeToValue(volume);
        }

        protected float VolumeToValue(float volume)
        {
            return volume / Building.Volume;
        }
    }
}
