/*
 * Cursor for drawing an area work. Pressing the primary button anchors a rectangle on the ground.
 * Holding stretches it through AreaWorkObjectsSelector and refreshes a tooltip with the summed
 * profit and worker slots. Releasing turns the valid selected objects into one area work via
 * AreaWorkController. The selector is filtered by this cursor's resource on selection, and
 * deselecting hides the selector, the tooltip when present and the input tip, and frees camera
 * dragging.
 */
using System.Collections.Generic;
using Cameras;
using Controllers;
using Data.Resorces;
using Gameplay.GameResources;
using Gameplay.ObjectOnMap;
using Gameplay.Units.Player.Workers.WorkSystem.AreaWorkSystem;
using Gameplay.Units.Workers.WorkSystem.Works;
using GameInput;
using GameInput.Interfaces;
using JetBrains.Annotations;
using JutsuGamesConfig.Runtime;
using MapOperator.Runtime.Utils.Extensions;
using ScriptableObjectScripts.InputTips;
using UI.ToolTipUIType;
using UI.Tooltips;
using UnityEngine;

namespace Gameplay.Units.Workers.WorkSystem.AreaWorkSystem
{
    public class AreaWorkCursor : GameCursor
    {
        private readonly AreaWorkController _areaWorkController;
        private readonly ResourcesDataContainer _resourcesDataContainer;
        private readonly AreaWorkObjectsSelector _areaWorkObjectsSelector;
        private readonly InputTipsController _inputTipsController;
        /// <summary>
        /// Reused buffer for tooltip totals keyed by ResourceData; cleared at the start of every
        /// tooltip update.
        /// </summary>
        private readonly Dictionary<ResourceData, float> _areaWorkProfit = new Dictionary<ResourceData, float>();
        private AreaWorkTooltip _tooltip;

        /// <summary>
        /// Drag corners projected from the mouse's world position onto the XZ plane.
        /// </summary>
        private Vector2 _archStart;
        private Vector2 _archEnd;

        /// <summary>
        /// True between a primary press and its release; StopUpdateOverUI reads it so dragging
        /// keeps updating over UI.
        /// </summary>
        private bool _startedSelecting;
        public AreaWorkType AreaWorkType;

        public AreaWorkCursor(AreaWorkType areaWorkType, AreaWorkController areaWorkController,
            AreaWorkObjectsSelector objectsSelector, ResourcesDataContainer resourcesDataContainer, InputTipsController inputTipsController)
        {
            this.AreaWorkType = areaWorkType;
            _areaWorkController = areaWorkController;
            _areaWorkObjectsSelector = objectsSelector;
            _resourcesDataContainer = resourcesDataContainer;
            _inputTipsController = inputTipsController;
        }

        public override void OnSelected()
        {
            base.OnSelected();
            // Filters the selector to this type's resource; ResourceID.None lets any resource
            // through.
            _areaWorkObjectsSelector.ResourceID = AreaWorkType.ResourceID;
            _tooltip = MonoBehaviourSingleton<TooltipManager>.Instance.GetTooltipByType<AreaWorkTooltip>();
            _tooltip.Show(nameof(AreaWorkTooltip));
            _tooltip.InitTooltip(_resourcesDataContainer.GetResourcesSprite(AreaWorkType.ResourceID));
            _inputTipsController.ShowInputTip(InputTipDataId.AreaWorkCursorTip);
        }

        public override void OnDeselected(ICursor newCursor)
        {
            base.OnDeselected(newCursor);
            _startedSelecting = false;
            GameCamera.Active.UnlockDragging();
            _areaWorkObjectsSelector.Hide();
            if (_tooltip != null)
            {
                _tooltip.Hide(true);
            }
            _inputTipsController.HideInputTip(InputTipDataId.AreaWorkCursorTip);
        }

        public override void OnPressedPrimary()
        {
            _startedSelecting = true;
            // Camera dragging is blocked so the drag draws the rectangle instead of panning;
            // OnDeselected unlocks it.
            GameCamera.Active.BlockDragging();
            _archStart = GameCamera.Active.GetMousePositionInWorldSpace().ToVector2XZ();
            // Start and end coincide until the first hold update, giving a zero-size area.
            _archEnd = _archStart;
        }

        private void UpdateTooltip()
        {
            // Totals are rebuilt from scratch on every hold update rather than adjusted.
            _areaWorkProfit.Clear();
            var concepts = 0;
            foreach (var workable in _areaWorkObjectsSelector.SelectedObjects)
            {
                var profit = workable.GetWork().GetProfit();
                // The count passed to the tooltip sums MaxWorkers over all selected works, e.g.
                // works with 3 and 2 workers give 5.
                concepts += workable.GetWork().MaxWorkers;
                // Works that report no profit still add their worker slots.
                if (profit is not null)
                {
                    foreach (var (id, value) in profit)
                    {
                        _areaWorkProfit.SafeAddOrIncrease(_resourcesDataContainer.GetResourceDataByType(id), value);
                    }
                }
            }
            _tooltip.UpdateData(_areaWorkProfit, concepts);
        }

        public override void OnHoldPrimary(float holdTime)
        {
            _archEnd = GameCamera.Active.GetMousePositionInWorldSpace().ToVector2XZ();
            _areaWorkObjectsSelector.SetSize(_archStart, _archEnd);
            UpdateTooltip();
        }

        public override void OnReleasedPrimary(float holdTime)
        {
            _startedSelecting = false;
            // Re-filters the selection, dropping objects already in an area work or with blocked
            // gathering.
            var workableObjects = GetWorkableObjects();

            // On an empty selection the cursor stays active and the tooltip is shown again so the
            // player can drag once more.
            if (workableObjects.Count > 0)
            {
                var maxAutoAssignWorkers = Configs.GetConfig<EconomyConfig>().maxAutoAssignWorkers;
                var works = new List<Work>();

                for (int i = 0; i < workableObjects.Count; i++)
                {
                    works.Add(workableObjects[i].GetWork());
                }

                _areaWorkController.CreateAreaWork(AreaWorkType, works, maxAutoAssignWorkers);
                LogPrinter.PrintLog($"Area work started - type: {AreaWorkType.Name}, works count: {works.Count}", "Player Action - ");
                // After a successful area work the default cursor takes over.
                CursorsManager.SelectDefaultCursor();
                _tooltip.Hide(true);
            }
            else
            {
                _tooltip.Show(nameof(AreaWorkTooltip));
            }
            // Runs in both branches, so every highlighted object is deselected after release.
            _areaWorkObjectsSelector.Hide();
        }

        private List<IAreaWorkable> GetWorkableObjects()
        {
            var workableObjects = new List<IAreaWorkable>();
            foreach (var workable in _areaWorkObjectsSelector.SelectedObjects)
            {
                bool isGatheringBlocked = (workable is GatherableObject gatherable) && gatherable.IsGatheringBlocked;
                bool valid = !workable.IsInAreaWork && !isGatheringBlocked;

                if (valid)
                {
                    workableObjects.Add(workable);
                }
            }
            return workableObjects;
        }

        public override void OnPressedSecondary()
        {
            CursorsManager.SelectDefaultCursor();
        }

        public override bool StopUpdateOverUI()
        {
            // While a drag is in progress the cursor keeps updating over UI, so a drag crossing a
            // panel still reaches its release.
            if (_startedSelecting)
            {
                return false;
            }

            return base.StopUpdateOverUI();
        }
    }
}
