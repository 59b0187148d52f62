/*
 * A cursor mode for adapting buildings with a chosen draft. Each frame it tracks the building
 * under the cursor, and when that building changes it highlights an adaptable one and shows the
 * adapt tooltip with whether full adaptation is possible, or marks it invalid with a reason. A
 * primary press on the building under the point starts a partial or extra partial adaptation, and
 * a release starts a full one. Each of these actions, as well as a secondary press, goes through
 * Reset, which returns to the default cursor and clears highlights and tips. Init and
 * SetObjectToAdapt supply what the other methods read.
 */
using Controllers;
using Gameplay.Buildings;
using GameInput;
using GameInput.Interfaces;
using UI.ToolTipUIType;
using UnityEngine;

namespace UI
{
    public class StartAdaptCursor : GameCursor, IResettableCursor
    {
        /// <summary>
        /// The building currently tracked under the cursor. Leaving it and Reset restore its
        /// outline and its valid mark before clearing it, while OnDeselected restores only the
        /// outline.
        /// </summary>
        private Building _activeBuildingUnderCursor;
        /// <summary>
        /// The draft set through SetObjectToAdapt; it is passed to the tooltip and to the adapt
        /// calls, and compared with building.Draft for extra adaptation.
        /// </summary>
        private PlaceableObjectDraft _placeableObjectDraftTypeToAdapt;
        private AdaptBuildOnMapTooltip _adaptBuildOnMapTooltip;
        private BuildingsController _buildingsController;
        private AdaptController _adaptController;
        private InputTipsController _inputTipsController;

        public override void OnUpdate()
        {
            base.OnUpdate();
            int hitCount = GetHitsCountUnderPoint;
            Building building = GetBuildingUnderCursor(hitCount);

            // Work is done only when the hovered building changes, so the tooltip and marks are
            // not reapplied every frame.
            if (building)
            {
                if (building != _activeBuildingUnderCursor)
                {
                    // The previous building's outline and valid mark are restored before tracking
                    // switches to the new one.
                    if (_activeBuildingUnderCursor)
                    {
                        ResetOutline();
                        _activeBuildingUnderCursor.Markable.MarkValid(this);
                    }

                    _activeBuildingUnderCursor = building;

                    if (building.CanAdapt)
                    {
                        // An adaptable building that is already done is tracked, but gets no
                        // tooltip and no highlight.
                        if (!_activeBuildingUnderCursor.IsDone)
                        {
                            bool isFullAdaptPossible = _adaptController.CanBeFullyAdapted(_activeBuildingUnderCursor);
                            _adaptBuildOnMapTooltip.Show(_placeableObjectDraftTypeToAdapt, _activeBuildingUnderCursor, isFullAdaptPossible);
                            _activeBuildingUnderCursor.Select();
                        }
                    }
                    else
                    {
                        // Deconstruction takes precedence over TooSmall. When neither applies, the
                        // building is still tracked, but the tooltip and marks are left as they
                        // were.
                        AdaptationNotPossibleReason adaptationNotPossibleReason = AdaptationNotPossibleReason.None;
                        if (building.BuildingDestruction.IsDeconstructionStarted)
                        {
                            adaptationNotPossibleReason = AdaptationNotPossibleReason.Deconstruction;
                        }
                        else if (building.IsTooSmall)
                        {
                            adaptationNotPossibleReason = AdaptationNotPossibleReason.TooSmall;
                        }
                       
                        if (adaptationNotPossibleReason != AdaptationNotPossibleReason.None)
                        {
                            _adaptBuildOnMapTooltip.ShowNotPossible(adaptationNotPossibleReason);
                            building.Markable.MarkInvalid(this);
                        }
                    }
                }
            }
            else
            {
                // With nothing tracked, there is nothing to undo.
                if (!_activeBuildingUnderCursor)
                {
                    return;
                }

                ResetOutline();
                _activeBuildingUnderCursor.Markable.MarkValid(this);
                // Returns the tooltip to its draft-only form once no building is under the cursor.
                _adaptBuildOnMapTooltip.Show(_placeableObjectDraftTypeToAdapt);
                _activeBuildingUnderCursor = null;
            }
        }

        private void ResetOutline()
        {
            Building activeBuilding = _activeBuildingUnderCursor;

            // Buildings whose selection is blocked keep their selected state.
            if (activeBuilding != null && !activeBuilding.IsSelectingBlocked)
            {
                activeBuilding.Unselect();
            }
        }

        internal void SetObjectToAdapt(PlaceableObjectDraft placeableObjectDraft)
        {
            _placeableObjectDraftTypeToAdapt = placeableObjectDraft;
        }

        public override void OnPressedPrimary()
        {
            // The press handles only the partial paths; full adaptation waits for the release in
            // OnReleasedPrimary. The two checks are independent, so the second one is evaluated
            // even after the first has run.
            base.OnPressedPrimary();

            var building = GetClickableTypeUnderPoint<Building>();

            if (building == null)
            {
                return;
            }

            if (building.CanAdapt && !_adaptController.CanBeFullyAdapted(building))
            {
                Reset();
                _adaptController.StartPartialAdapt(building, _placeableObjectDraftTypeToAdapt, false);
            }
            
            // Extra partial adaptation needs the building to have been made from the same draft as
            // the one held here; a null draft never matches.
            if (building.CanExtraAdapt
                && !_adaptController.CanBeFullyAdapted(building) 
                && _placeableObjectDraftTypeToAdapt != null
                && building.Draft == _placeableObjectDraftTypeToAdapt)
            {
                Reset();
                _adaptController.SetExtraPartialAdapt(building, _placeableObjectDraftTypeToAdapt);
            }
        }

        public override void OnReleasedPrimary(float holdTime)
        {
            base.OnReleasedPrimary(holdTime);

            var building = GetClickableTypeUnderPoint<Building>();

            // The building is looked up again at the point of release rather than taken from the
            // tracked field, and Reset runs before the adaptation starts.
            if (building != null && building.CanAdapt && _adaptController.CanBeFullyAdapted(building))
            {
                Reset();
                _adaptController.StartFullAdapt(building, _placeableObjectDraftTypeToAdapt);
            }
        }

        public override void OnPressedSecondary()
        {
            base.OnPressedSecondary();
            Reset();
        }

        public override void OnSelected()
        {
            // The tooltip is fetched on every selection, then shown in draft-only form together
            // with the adaptation input tip.
            _adaptBuildOnMapTooltip = Tooltips.TooltipManager.Instance.GetTooltipByType<AdaptBuildOnMapTooltip>();
            _adaptBuildOnMapTooltip.Show(_placeableObjectDraftTypeToAdapt);
            
            _inputTipsController.ShowInputTip(ScriptableObjectScripts.InputTips.InputTipDataId.AdaptationCursorTip);
        }

        public override void OnDeselected(ICursor newCursor)
        {
            ResetOutline();
            _activeBuildingUnderCursor = null;
            
            // The null check covers a deselect that happens before any selection fetched the
            // tooltip.
            if (_adaptBuildOnMapTooltip != null)
            {
                _adaptBuildOnMapTooltip.Hide(true);
            }
        }

        public void Reset()
        {
            // Without a main headquarters, Reset does nothing: the cursor, highlight and tips all
            // stay.
            if (!_buildingsController.IsMainHeadquarterExists)
                return;

            if (_activeBuildingUnderCursor)
            {
                // The building is marked valid and its outline reset while the reference is still
                // held, because ResetOutline reads the field that is cleared afterwards.
                _activeBuildingUnderCursor.Markable.MarkValid(this);
            }

            CursorsManager.SelectDefaultCursor();
            ResetOutline();
            _activeBuildingUnderCursor = null;

            if (_adaptBuildOnMapTooltip != null)
            {
                _adaptBuildOnMapTooltip.Hide(true);
            }
            
            _inputTipsController.HideInputTip(ScriptableObjectScripts.InputTips.InputTipDataId.AdaptationCursorTip);
        }

        public override bool StopUpdateOverUI()
        {
            // While a building is tracked this reports false instead of deferring to the base
            // rule; with none tracked, the base decides.
            if (_activeBuildingUnderCursor)
                return false;

            return base.StopUpdateOverUI();
        }

        /// <summary>
        /// Must run before the cursor is used, since Reset, OnUpdate and the press handlers read
        /// these controllers.
        /// </summary>
        public void Init(
            BuildingsController buildingsController, 
            AdaptController adaptController,
            InputTipsController inputTipsController)
        {
            _buildingsController = buildingsController;
            _adaptController = adaptController;
            _inputTipsController = inputTipsController;
        }
    }
}
