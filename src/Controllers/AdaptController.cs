/*
 * Runs building adaptation in one of two ways. A full adapt is applied in a single call with a
 * target of 1. A partial adapt stores the building, draft and extra flag, then selects a
 * horizontal or vertical drag cursor and shows a tooltip. Each value the cursor reports is stored
 * and shown in the tooltip. When either cursor is deselected, one handler clears the visuals and
 * starts, extends or cancels the adaptation. A partial start must come before any cursor event,
 * because the handlers use the stored building, draft and tooltip.
 */
using Gameplay.Buildings;
using UI;
using UI.Tooltips;
using UI.ToolTipUIType;
using System;
using Cameras;

namespace Controllers
{
    public class AdaptController : IDisposable
    {
        private readonly AdaptConfig _adaptConfig;

        private readonly HorizontalAdaptCursor _horizontalAdaptCursor;
        private readonly VerticalAdaptCursor _verticalAdaptCursor;
        /// <summary>
        /// Taken from TooltipManager on each partial start; both handlers use it, so it stays unset
        /// until StartPartialAdapt has run once.
        /// </summary>
        private PartialAdaptTooltip _partialAdaptTooltip;
        
        private Building _currBuilding;
        /// <summary>
        /// Last value the cursor reported. It is reset to 1 after every deselect, so a session with
        /// no value change applies a target of 1.
        /// </summary>
        private float _currAdaptValue = 1f;
        private bool _isExtraAdapt;
        public PlaceableObjectDraft CurrentDraft { get; private set; }
        
        /// <summary>
        /// Both cursors are created once, reused for every partial adapt and wired to the same two
        /// handlers; Dispose removes these four subscriptions.
        /// </summary>
        public AdaptController(AdaptConfig adaptConfig)
        {
            _adaptConfig = adaptConfig;
            
            _horizontalAdaptCursor = new HorizontalAdaptCursor();
            _horizontalAdaptCursor.OnPartialCursorDeselected += HandleOnDeselect;
            _horizontalAdaptCursor.OnAdaptValueChanged += HandleAdaptValueChanged;
            
            _verticalAdaptCursor = new VerticalAdaptCursor();
            _verticalAdaptCursor.OnPartialCursorDeselected += HandleOnDeselect;
            _verticalAdaptCursor.OnAdaptValueChanged += HandleAdaptValueChanged;
        }
        
        public void Dispose()
        {
            _horizontalAdaptCursor.OnPartialCursorDeselected -= HandleOnDeselect;
            _horizontalAdaptCursor.OnAdaptValueChanged -= HandleAdaptValueChanged;
            
            _verticalAdaptCursor.OnPartialCursorDeselected -= HandleOnDeselect;
            _verticalAdaptCursor.OnAdaptValueChanged -= HandleAdaptValueChanged;
        }

        /// <summary>
        /// The comparison is strict, so a building whose volume equals MinVolumeForPartialAdapt is
        /// not fully adaptable here.
        /// </summary>
        public bool CanBeFullyAdapted(Building building)
        {
            return building.Volume < _adaptConfig.MinVolumeForPartialAdapt;
        }

        /// <summary>
        /// Uses no cursor or tooltip and leaves camera dragging alone; the target is 1 and the
        /// style is vertical. The log call gets false, while a partial start passes true.
        /// </summary>
        public void StartFullAdapt(Building building, PlaceableObjectDraft draft)
        {
            building.BuildingMaterialChanger.SetAdaptationStyle(AdaptationStyle.Vertical);
            building.BuildingMaterialChanger.SetShowingAdaptationProgress(true);
            building.PartialBuildingHandler.SetTargetValue(1f);
            building.StartAdapt(draft);
            building.Unselect();
            building.PrintStartAdaptationLog(false);
        }

        public void StartPartialAdapt(Building building, PlaceableObjectDraft draft, bool isExtraAdapt = false)
        {
            // Dragging stays blocked until HandleOnDeselect unlocks it.
            GameCamera.Active.BlockDragging();
            _currBuilding = building;
            CurrentDraft = draft;
            _isExtraAdapt = isExtraAdapt;
            // The config picks the style for each building, and that style decides which cursor is
            // used.
            var adaptationStyle = _adaptConfig.SelectAdaptationStyle(_currBuilding);
            if (adaptationStyle == AdaptationStyle.Horizontal)
            {
                _horizontalAdaptCursor.SetBuilding(_currBuilding, _adaptConfig.MinVolumeForPartialAdapt, _adaptConfig.MinStartDragTime, _isExtraAdapt);
                GameInput.CursorsManager.SelectCursor(_horizontalAdaptCursor, true);
                ShowPartialTooltip(_currBuilding, CurrentDraft);
            }
            else if (adaptationStyle == AdaptationStyle.Vertical)
            {
                _verticalAdaptCursor.SetBuilding(_currBuilding, _adaptConfig.MinVolumeForPartialAdapt, _adaptConfig.MinStartDragTime, _isExtraAdapt);
                GameInput.CursorsManager.SelectCursor(_verticalAdaptCursor, true);
                ShowPartialTooltip(_currBuilding, CurrentDraft);
                
            }
        }

        /// <summary>
        /// Same as a partial start, with the extra flag set, which changes how HandleOnDeselect
        /// applies the chosen value.
        /// </summary>
        public void SetExtraPartialAdapt(Building building, PlaceableObjectDraft draft)
        {
            StartPartialAdapt(building, draft, true);
        }
        
        private void ShowPartialTooltip(Building building, PlaceableObjectDraft draft)
        {
            _partialAdaptTooltip = TooltipManager.Instance.GetTooltipByType<PartialAdaptTooltip>();
            _partialAdaptTooltip.Show(draft, building);
            // The tooltip opens at a value of 1 until the cursor reports its first change.
            _partialAdaptTooltip.UpdateInfo(draft, building, 1f);
        }

        private void HandleAdaptValueChanged(float adaptValue)
        {
            _currAdaptValue = adaptValue;
            _partialAdaptTooltip.UpdateInfo(CurrentDraft, _currBuilding, _currAdaptValue);
        }

        /// <summary>
        /// The order is fixed: clear the shown value, unselect the building, unlock the camera and
        /// hide the tooltip, then decide the outcome from the cancel flag and the extra flag.
        /// </summary>
        private void HandleOnDeselect(PartialAdaptCursor partialAdaptCursor)
        {
            _currBuilding.BuildingMaterialChanger.SetAdaptationValue(0f);
            _currBuilding.Unselect();
            GameCamera.Active.UnlockDragging();
            _partialAdaptTooltip.Hide(true);
            
            if (!partialAdaptCursor.IsAdaptationCanceled)
            {
                // On a first partial adapt, the chosen value becomes the target before StartAdapt
                // reads it.
                if (!_isExtraAdapt)
                {
                    _currBuilding.PartialBuildingHandler.SetTargetValue(_currAdaptValue);
                    _currBuilding.StartAdapt(CurrentDraft);
                    _currBuilding.PrintStartAdaptationLog(true);
                }
                else
                {
                    // An extra adapt starts only if the gain is larger than the configured
                    // minimum. For example, with current 0.4, chosen 0.45 and minimum 0.1, the
                    // gain of 0.05 is too small, so the building is only marked completed.
                    if (_currAdaptValue - _currBuilding.PartialBuildingHandler.CurrentPartialValue > _adaptConfig.MinimalRatioDiffForExtraAdapt)
                    {
                        _currBuilding.PartialBuildingHandler.SetTargetValue(_currAdaptValue);
                        _currBuilding.StartExtraAdapt();
                    }
                    else
                    {
                        _currBuilding.BuildingMaterialChanger.SetAdaptationCompleted(true);
                    }
                    // Restores the shown progress that the first step set to 0.
                    _currBuilding.BuildingMaterialChanger.SetAdaptationValue(_currBuilding.PartialBuildingHandler.CurrentPartialValue);
                }
            }
            else if (_currBuilding.IsDone)
            {
                // A cancel on a finished building restores its existing progress and completed
                // look; a cancel on an unfinished building leaves the value at 0.
                _currBuilding.BuildingMaterialChanger.SetAdaptationValue(_currBuilding.PartialBuildingHandler.CurrentPartialValue);
                _currBuilding.BuildingMaterialChanger.SetAdaptationCompleted(true);
            }
            
            _currAdaptValue = 1f;
        }
    }
}
