/*
 * Info panel for a structure whose current work is its build work or, for a building, its extra
 * adaptation work. PreparePanel fills the header and footer, stores that work in _displayedWork,
 * and shows its progress and worker count. It also lists the work's construction cost in the
 * construction panel and subscribes to its progress and resource-used events; ClosePanel removes
 * those subscriptions and clears the cost list. Awake loads the localized progress label and wires
 * the cancel button, which cancels the displayed work and closes the panel. Zenject's Inject
 * passes the SignalBus to the worker changer and the Notificator to the header.
 */
using System;
using Cameras;
using Gameplay;
using Gameplay.Buildings;
using Gameplay.GameResources;
using Gameplay.Notifications;
using Gameplay.Rebuilding;
using Gameplay.Units.Workers.WorkSystem.Works;
using UI.InfoPanels.NestedUIElements;
using UI.Tooltips;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace UI.InfoPanels
{
    public class StructureInProgressPanelInfo : SpecificPanelInfo
    {
        [SerializeField] private ProgressBarTextValue adaptingProgresBar;
        [SerializeField] private ConstructionPanel constructionPanel;
        [SerializeField] private RectTransform requiredResourcesContainer;
        [SerializeField] protected WorkersCountChanger workersCountChanger;
        [SerializeField] private TooltipTriggerUI helpBtnTooltipTrigger;
        [SerializeField] private Button cancelButton;
        
        [SerializeField] private PartialIconHeaderSetter partialIconHeaderSetter;

        /// <summary>
        /// Work whose events this panel is subscribed to; null while the panel is closed or when
        /// neither work is current.
        /// </summary>
        private ConstructableWork _displayedWork;

        private const string workProgressKey = "Code.infoPanels.label.workProgress";
        private string workProgressText;

        public void Awake()
        {
            this.workProgressText = Language.LEManager.Get("Code.infoPanels.label.workProgress");
            this.cancelButton.onClick.AddListener(this.OnCancelButtonClicked);
        }

        public void OnDestroy()
        {
            this.cancelButton.onClick.RemoveListener(this.OnCancelButtonClicked);
        }

        [Inject]
        public void Inject(SignalBus signalBus, Notificator notificator)
        {
            workersCountChanger.SignalBus = signalBus;
            header.SetNotificator(notificator);
        }

        /// <summary>
        /// Gives the construction panel the InfoPanelController after the base setup has run.
        /// </summary>
        public override void Init()
        {
            base.Init();

            constructionPanel.Construct(InfoPanelController);
        }

        public override void SetName(string arg0)
        {
        }

        public ConstructableWork GetCurrentDisplayedWork()
        {
            return _displayedWork;
        }

        /// <summary>
        /// Adds one cost row per resource in the work's construction cost, in dictionary order.
        /// </summary>
        private void InitCost(System.Collections.Generic.IReadOnlyDictionary<ResourceID, int> initCostDictionary)
        {
            foreach (var keyValuePair in initCostDictionary)
            {
                constructionPanel.AddCycle(keyValuePair.Key, keyValuePair.Value);
            }
        }

        /// <summary>
        /// Ignores resource events from any structure whose current work is not the displayed one.
        /// </summary>
        private void UpdateCostProgress(Structure updatingStructure, ResourceID resourceType, float usedResource,
            float max)
        {
            if (updatingStructure.CurrentWork != _displayedWork)
            {
                return;
            }

            constructionPanel.SetProductionResourcesCount(resourceType, usedResource, max);
        }

        /// <summary>
        /// While a building is extra adapting, the given percent is ignored and the bar shows how
        /// far the partial value has come toward its target: a target of 0.5 and a current value of
        /// 0.2 give 0.4. InverseLerp clamps to 0..1 and yields 0 when the target is 0.
        /// </summary>
        private void UpdateProgressPercent(float percent)
        {
            if (Structure.StateMachine.IsExtraAdapting)
            {
                var structure = Structure as Building;
                if (structure != null)
                {
                    var value =
                        Mathf.InverseLerp(0, structure.PartialBuildingHandler.TargetValue, structure
                            .PartialBuildingHandler.CurrentPartialValue);
                    adaptingProgresBar.SetPercentProgressLabel(value);
                    return;
                }
            }

            adaptingProgresBar.SetPercentProgressLabel(percent);
        }

        public override void PreparePanel(Structure structure, Transform transformToCenterCam = null)
        {
            Structure = structure;
            adaptingProgresBar.SetName(this.workProgressText + ":");

            if (structure != null)
            {
                header.ShowModule(structure);

                footer.ShowModule(structure.Draft);
                footer.SetAddress(structure.Address, structure.Position);
            }


            // The footer shows height and surface truncated to whole numbers; imperial divides
            // metres by 0.9144 per yard and multiplies square metres by 1.19599, so 10 m and 100
            // m² read 10 yd and 119 yd².
            if (structure is Building building)
            {
                if (global::Settings.GameSettings.Instance.Units == global::Settings.MeasurementUnits.Metric)
                {
                    footer.SetFooterData($"{(int) building.RawBuilding.Data.Height} {"m"}",
                        $"{(int) building.RawBuilding.Data.Surface} {"m²"}");
                }
                else
                {
                    footer.SetFooterData($"{(int) (building.RawBuilding.Data.Height / 0.9144f)} {"yd"}",
                        $"{(int) (building.RawBuilding.Data.Surface * 1.19599f)} {"yd²"}");
                }
            }
            else
            {
                // Only non-building structures close the panel on death; ClosePanel removes this
                // handler in the same case.
                Structure.Health.OnDeath += ClosePanel;
            }

            if (transformToCenterCam != null)
            {
                GameCamera.Active.CenterOnObjectWithCamZoom(transformToCenterCam);
            }

            header.SetConceptSprite(structure.Draft.ConceptSprite);
            if (structure.Draft.ShowNextPreviousButtons)
            {
                header.SetNextTooltipId(structure.Draft.NextBtnTooltipId);
                header.SetPreviousTooltipId(structure.Draft.PrevBtnTooltipId);
            }

            // If the current work is neither the build work nor the extra adaptation work,
            // _displayedWork keeps its previous value, which ClosePanel sets to null.
            if (structure.CurrentWork == structure.BuildWork)
            {
                _displayedWork = structure.BuildWork;
            }
            else
            {
                if (structure is Building building1 && structure.CurrentWork == building1.ExtraAdaptationWork)
                {
                    _displayedWork = building1.ExtraAdaptationWork;
                }
            }
            
            if(_displayedWork != null)
            {
                var progress = _displayedWork.Progress;
                adaptingProgresBar.SetPercentProgressLabel(progress);
                workersCountChanger.SetWork(_displayedWork);
                _displayedWork.OnProgressUpdated += UpdateProgressPercent;
                _displayedWork.ResourceUsed += UpdateCostProgress;
                InitCost(_displayedWork.ConstructionCost);
            }

            // Rebuilds the cost container after InitCost has added rows, so its layout is correct
            // within this frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(requiredResourcesContainer);

            _displayedWork?.ForceResourcesUpdate();

            helpBtnTooltipTrigger.SetId(structure.Draft.Id);

            // All four action buttons are disabled while the work is in progress.
            footer.SetStatusToButton(ButtonType.Deconstruct, false);
            footer.SetStatusToButton(ButtonType.Demolish, false);
            footer.SetStatusToButton(ButtonType.Repair, false);
            footer.SetStatusToButton(ButtonType.Deadapt, false);
            
            // Calls UpdateProgressPercent so an adapting building shows its partial ratio instead
            // of the Progress set above; a non-building here gets 0.
            if (this.Structure.StateMachine.IsExtraAdapting)
            {
                this.UpdateProgressPercent(0);
            }

            // The adapt icon is on for buildings whose partial target is at most 0.99, such as
            // 0.5, and off for a full target and for every non-building.
            if (structure is Building buildingWithPartialBuilding)
            {
                if (buildingWithPartialBuilding.PartialBuildingHandler.TargetValue > 0.99f)
                {
                    partialIconHeaderSetter.SetAdaptIconState(false);
                }
                else
                {
                    partialIconHeaderSetter.SetAdaptIconState(true);
                }
            }
            else
            {
                partialIconHeaderSetter.SetAdaptIconState(false);
            }
        }

       

        /// <summary>
        /// Clears the cost rows, then drops both work subscriptions and the displayed work. The
        /// death handler is removed only for non-buildings and only when a work was displayed,
        /// because the early return skips it otherwise.
        /// </summary>
        public override void ClosePanel()
        {
            base.ClosePanel();

            constructionPanel.ClearPanel();

            if (_displayedWork == null)
            {
                return;
            }
            
            _displayedWork.OnProgressUpdated -= UpdateProgressPercent;
            _displayedWork.ResourceUsed -= UpdateCostProgress;
            _displayedWork = null;
            
            if (Structure is Building == false)
            {
                Structure.Health.OnDeath -= ClosePanel;
            }
        }
        
        private void OnCancelButtonClicked()
        {
            // The work is cancelled only when one is displayed; the panel closes either way.
            if (_displayedWork != null)
            {
                _displayedWork.CancelWork();
            }

            ClosePanel();
        }
    }
}
