/*
 * Info panel for a structure's repair work, showing its progress, worker count and per-resource
 * repair cost. PreparePanel fills the header and footer with integrity shown and always takes
 * structure.RepairWork as _displayedWork. It then subscribes to the work's progress and
 * resource-used events and lists its construction cost; ClosePanel unsubscribes and clears the
 * list. Awake loads the progress label with a trailing colon and wires the cancel button, which
 * deletes the repair work without closing the panel. Zenject's Inject passes the SignalBus to the
 * worker changer and the Notificator to the header.
 */
using System;
using System.Collections.Generic;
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
    public class StructureInRepairPanelInfo : SpecificPanelInfo
    {
        [SerializeField] private ProgressBarTextValue adaptingProgressBar;
        [SerializeField] private ConstructionPanel constructionPanel;
        [SerializeField] private RectTransform requiredResourcesContainer;
        [SerializeField] protected WorkersCountChanger workersCountChanger;
        [SerializeField] private TooltipTriggerUI helpBtnTooltipTrigger;
        
        [SerializeField] private Button cancelButton;
        [SerializeField] private PartialIconHeaderSetter partialIconHeaderSetter;

        /// <summary>
        /// Repair work whose events the panel listens to; set by PreparePanel and set to null by
        /// ClosePanel.
        /// </summary>
        private RepairStructureWork _displayedWork;

        private const string WorkProgressKey = "Code.infoPanels.label.workProgress";
        private string _workProgressText;

        public override void Init()
        {
            base.Init();

            constructionPanel.Construct(InfoPanelController);
        }

        public void Awake()
        {
            // The colon is appended once here, so PreparePanel sets the label as it is.
            this._workProgressText = Language.LEManager.Get(WorkProgressKey) + ":";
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


        public override void SetName(string arg0)
        {
        }
        
        public RepairStructureWork GetCurrentRepairWork()
        {
            return _displayedWork;
            
        }

        private void InitCost(IReadOnlyDictionary<ResourceID, int> initCostDictionary)
        {
            foreach (var keyValuePair in initCostDictionary)
            {
                constructionPanel.AddCycle(keyValuePair.Key, keyValuePair.Value);
            }
        }

        /// <summary>
        /// Drops resource events unless the structure's repair work is the one displayed.
        /// </summary>
        private void UpdateCostProgress(Structure updatingStructure, ResourceID resourceType,
            float usedResource, float max)
        {
            if (updatingStructure.RepairWork != _displayedWork)
            {
                return;
            }

            constructionPanel.SetProductionResourcesCount(resourceType, usedResource, max);
        }

        private void UpdateProgressPercent(float percent)
        {
            // Repair progress goes to the bar unchanged; unlike construction there is no
            // partial-building case.
            adaptingProgressBar.SetPercentProgressLabel(percent);
        }

        public override void PreparePanel(Structure structure, Transform transformToCenterCam = null)
        {
            Structure = structure;

            adaptingProgressBar.SetName(_workProgressText);

            if (structure != null)
            {
                header.ShowModule(structure);
                header.SetIntegrityVisibility(true);
                footer.ShowModule(structure.Draft);
                footer.SetAddress(structure.Address, structure.Position);
            }


            if (structure is Building building)
            {
                if (global::Settings.GameSettings.Instance.Units == global::Settings.MeasurementUnits.Metric)
                {
                    footer.SetFooterData($"{(int) building.RawBuilding.Data.Height} {"m"}",
                        $"{(int) building.RawBuilding.Data.Surface} {"m²"}");
                }
                else
                {
                    // Truncated imperial values: metres divided by 0.9144 per yard and square
                    // metres multiplied by 1.19599, so 20 m shows 21 yd.
                    footer.SetFooterData($"{(int) (building.RawBuilding.Data.Height / 0.9144f)} {"yd"}",
                        $"{(int) (building.RawBuilding.Data.Surface * 1.19599f)} {"yd²"}");
                }
            }
            else
            {
                // Non-buildings close this panel when they die; ClosePanel removes the handler in
                // the same case.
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

            // RepairWork is read without a null check, so PreparePanel needs a structure that has
            // a repair work.
            _displayedWork = structure.RepairWork;
            
            var progress = _displayedWork.Progress;
            adaptingProgressBar.SetPercentProgressLabel(progress);
            workersCountChanger.SetWork(_displayedWork);
            _displayedWork.OnProgressUpdated += UpdateProgressPercent;
            _displayedWork.ResourceUsed += UpdateCostProgress;
            InitCost(_displayedWork.ConstructionCost);

            // Rebuilt after InitCost so the new cost rows are laid out within this frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(requiredResourcesContainer);

            _displayedWork.ForceResourcesUpdate();

            helpBtnTooltipTrigger.SetId(structure.Draft.Id);

            footer.SetStatusToButton(ButtonType.Deconstruct, false);
            footer.SetStatusToButton(ButtonType.Demolish, false);
            footer.SetStatusToButton(ButtonType.Repair, false);
            footer.SetStatusToButton(ButtonType.Deadapt, false);
            
            // The cancel button is shown only when the repair work reports CanCancel.
            cancelButton.gameObject.SetActive(structure.RepairWork.CanCancel);

            // The adapt icon is on only for buildings whose partial target is at most 0.99.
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
        /// Base close first, then the cost rows are cleared, then unsubscribing; the death handler
        /// is removed only when a repair work was displayed and the structure is not a building.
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
            // Deletes the repair work; the panel is not closed here.
            _displayedWork.DeleteWork();
        }
    }
}
