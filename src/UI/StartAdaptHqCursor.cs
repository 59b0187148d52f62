/*
 * A cursor mode for choosing the building that becomes the first headquarters. On each hover
 * change, OnUpdate outlines buildings whose FirstHqPossibility is CouldBe and shows a tooltip with
 * the value FirstHqConfig.AdaptValueFor gives for the hovered building. A primary press on a
 * CouldBe building that HqSetterController allows to be adapted horizontally starts a horizontal
 * partial adaptation. A primary release that is not over a UI object raises
 * OnBuildingForHqSelected for a CouldBe building. Init must supply the draft, controller and
 * configs before OnSelected runs.
 */
using System;
using Controllers;
using Gameplay.Buildings;
using GameInput;
using ScriptableObjectScripts.Buildings;
using UI.ToolTipUIType;
using UnityEngine;

namespace UI
{
    public class StartAdaptHqCursor : GameCursor
    {
        private Building _activeBuildingUnderCursor;
        private PlaceableObjectDraft _hqDraft;
        private AdaptHqTooltip _adaptHqTooltip;
        private AdaptConfig _adaptConfig;
        private HqSetterController _hqSetterController;
        
        private Core.Configs.FirstHqConfig _firstHqConfig;
        
        /// <summary>
        /// Raised on a primary release over a CouldBe building, carrying the building and its value
        /// from FirstHqConfig.AdaptValueFor.
        /// </summary>
        public event Action<Building, float> OnBuildingForHqSelected;

        public void Init(
            PlaceableObjectDraft hqDraft,
            HqSetterController hqSetterController,
            Core.Configs.FirstHqConfig firstHqConfig,
            AdaptConfig adaptConfig)
        {
            _hqDraft = hqDraft;
            _hqSetterController = hqSetterController;
            _firstHqConfig = firstHqConfig;
            _adaptConfig = adaptConfig;
        }

        public override void OnSelected()
        {
            // The tooltip is initialized with both configs on every selection, then shown with no
            // building and a value of 1.
            _adaptHqTooltip =
                Tooltips.TooltipManager.Instance.GetTooltipByType<AdaptHqTooltip>();
            _adaptHqTooltip.Initialize(_firstHqConfig, _adaptConfig);
            _adaptHqTooltip.Show(_hqDraft, null, 1f);
        }

        public override void OnDeselected(GameInput.Interfaces.ICursor newCursor)
        {
            _activeBuildingUnderCursor = null;

            if (_adaptHqTooltip != null)
            {
                _adaptHqTooltip.Hide(true);
            }
        }

        public override void OnPressedPrimary()
        {
            base.OnPressedPrimary();

            // Acts on the building tracked by OnUpdate rather than on a fresh lookup; the press
            // and the later release on the same building can both act.
            if (_activeBuildingUnderCursor != null && _activeBuildingUnderCursor.FirstHqPossibility == FirstHqPossibility.CouldBe && _hqSetterController.CanBeHorizontallyAdapted(_activeBuildingUnderCursor))
            {
                _hqSetterController.StartHorizontalPartialAdapt(
                    _activeBuildingUnderCursor,
                    _firstHqConfig.AdaptValueFor(_activeBuildingUnderCursor));
            }
        }

        public override void OnReleasedPrimary(float holdTime)
        {
            base.OnReleasedPrimary(holdTime);

            // Releases over a UI object are ignored, so clicks on panels do not pick a building.
            if (IsCursorOverGameObject)
            {
                return;
            }

            TryToSelectBuilding();
        }

        private void TryToSelectBuilding()
        {
            if (_activeBuildingUnderCursor == null)
                return;

            // Only buildings marked CouldBe raise the event; every other possibility value is
            // ignored.
            if (_activeBuildingUnderCursor.FirstHqPossibility == FirstHqPossibility.CouldBe)
                OnBuildingForHqSelected?.Invoke(_activeBuildingUnderCursor,
                    _firstHqConfig.AdaptValueFor(_activeBuildingUnderCursor));
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            var hitCount = GetHitsCountUnderPoint;

            var building = GetBuildingUnderCursor(hitCount);

            if (building)
            {
                if (building != _activeBuildingUnderCursor)
                {
                    // Only CouldBe buildings get the HQ outline, but the tooltip below is shown
                    // for any hovered building along with its value.
                    if (building.FirstHqPossibility == FirstHqPossibility.CouldBe)
                    {
                        // The new outline is set before the previous building's outline is
                        // disabled.
                        building.Outline.SetAsSelectingForHq();
                    }

                    if (_activeBuildingUnderCursor != null)
                    {
                        _activeBuildingUnderCursor.Outline.DisableOutline();
                    }

                    _activeBuildingUnderCursor = building;

                    if (_activeBuildingUnderCursor == null)
                        return;

                    var value = _firstHqConfig.AdaptValueFor(_activeBuildingUnderCursor);
                    _adaptHqTooltip.Show(_hqDraft, _activeBuildingUnderCursor, value);
                }
            }
            else
            {
                if (_activeBuildingUnderCursor != null)
                {
                    // When the cursor leaves a building, the tooltip drops the building but keeps
                    // the value computed for the last one.
                    var value= _firstHqConfig.AdaptValueFor(_activeBuildingUnderCursor);
                    _adaptHqTooltip.Show(_hqDraft, null, value);
                    
                    if (_activeBuildingUnderCursor != null)
                    {
                        _activeBuildingUnderCursor.Outline.DisableOutline();
                    }

                    _activeBuildingUnderCursor = null;
                }
            }
        }
        
        public override bool StopUpdateOverUI()
        {
            // While a building is tracked this reports false instead of deferring to the base
            // rule; with none tracked, the base decides.
            if (_activeBuildingUnderCursor)
                return false;

            return base.StopUpdateOverUI();
        }
    }
}
