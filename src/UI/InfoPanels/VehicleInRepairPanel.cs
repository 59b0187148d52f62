/*
 * Shows and drives the info panel for a vehicle under repair. PreparePanel binds the panel to one
 * vehicle and its repair work. It subscribes to progress, resource-use and death events, adds one
 * resource row per cost entry, and then makes the work push its current resource state. ClosePanel
 * clears the rows and removes those subscriptions. The displayed vehicle and work fields are the
 * shared state the handlers rely on, so PreparePanel must run before the cancel button or any
 * event handler fires. Awake resolves the localized labels once and wires the cancel button, which
 * OnDestroy unwires.
 */
using System.Collections.Generic;
using Gameplay;
using Gameplay.GameResources;
using Gameplay.Notifications;
using Gameplay.Units.Player.Workers.WorkSystem.Works;
using Gameplay.Vehicles;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Assertions;
using Zenject;
using Button = UnityEngine.UI.Button;

namespace UI.InfoPanels
{
    public class VehicleInRepairPanel : SpecificPanelInfo
    {
        [SerializeField] private ProgressBarTextValue repairingProgressBar;
        [SerializeField] private NestedUIElements.ConstructionPanel repairPanel;
        [SerializeField] private RectTransform requiredResourcesContainer;
        [SerializeField] protected WorkersCountChanger workersCountChanger;
        
        [SerializeField] private Tooltips.TooltipTriggerUI helpBtnTooltipTrigger;
        [SerializeField] private Button cancelButton;

        private const string WorkProgressKey = "Code.infoPanels.label.workProgress";
        private const string VehicleRepairLabelTranslationKey = "Code.infoPanels.label.vehicleRepair";
        
        /// <summary>
        /// Repair work of the displayed vehicle. PreparePanel sets it and ClosePanel nulls it;
        /// ClosePanel also treats a non-null value as the sign that subscriptions are in place.
        /// </summary>
        private VehicleRepairWork _displayedWork;
        private Vehicle _displayedVehicle;

        /// <summary>
        /// Localized progress label with a trailing colon, built once in Awake and reused by every
        /// PreparePanel call.
        /// </summary>
        private string _workProgressText;
        public Vehicle DisplayedVehicle => _displayedVehicle;

        public override void Init()
        {
            base.Init();
            
            // The nested resource panel is given the controller only after base.Init has run.
            repairPanel.Construct(InfoPanelController);
        }
        
        public void Awake()
        {
            _workProgressText = Language.LEManager.Get(WorkProgressKey) + ":";

            cancelButton.onClick.AddListener(OnCancelButtonClicked);
            
            // The header title comes from this translation; SetName is left empty so nothing else
            // overwrites it.
            header.FillName(Language.LEManager.Get(VehicleRepairLabelTranslationKey), null);
        }

        public void OnDestroy()
        {
            cancelButton.onClick.RemoveListener(OnCancelButtonClicked);
        }

        public Vehicle GetCurrentVehicle() => _displayedVehicle;

        [Inject]
        public void Inject(SignalBus signalBus, Notificator notificator)
        {
            // Hands the injected signal bus to the worker-count control before PreparePanel
            // assigns it a work.
            workersCountChanger.SignalBus = signalBus;
            header.SetNotificator(notificator);
        }

        public override void SetName(string name)
        {
        }

        /// <summary>
        /// Adds one row per cost entry, using the required amount as that row's maximum; a cost of
        /// {metal: 5} gives one metal row capped at 5.
        /// </summary>
        private void InitCost(IReadOnlyDictionary<ResourceID, int> initCostDictionary)
        {
            foreach (var resource in initCostDictionary)
            {
                repairPanel.AddCycle(resource.Key, resource.Value);
            }
        }

        private void UpdateCostProgress(Vehicle updatingVehicle, ResourceID resourceType, float usedResource, float max)
        {
            // The handler receives the vehicle the event came from, so updates for any vehicle
            // other than the displayed one are dropped.
            if (updatingVehicle == _displayedVehicle)
            {
                repairPanel.SetProductionResourcesCount(resourceType, usedResource, max);
            }
        }

        public void PreparePanel(Vehicle vehicle)
        {
            _displayedVehicle = vehicle;
            
            repairingProgressBar.SetName(_workProgressText);

            footer.SetAddress(GetAddress(vehicle.Position), vehicle.Position);

            header.SetIntegrityVisibility(true);
            // ClosePanel removes this handler again from the displayed vehicle's health.
            vehicle.Health.OnDeath += ClosePanel;
            header.HideNextPrevButtons();
            header.ShowModule(_displayedVehicle);
            
            _displayedWork = vehicle.RepairWork;
            // Sets the label from the current progress before subscribing, so it is correct before
            // the first progress event arrives.
            var startPercent = _displayedWork.Progress;
            repairingProgressBar.SetPercentProgressLabel(startPercent);

            workersCountChanger.SetWork(_displayedWork);
            _displayedWork.OnProgressUpdated += UpdateProgressPercent;
            _displayedWork.ResourceUsed += UpdateCostProgress;
            // Rows are added and laid out before ForceResourcesUpdate, so the ResourceUsed calls
            // it triggers find existing rows to update.
            InitCost(_displayedWork.Cost);
            LayoutRebuilder.ForceRebuildLayoutImmediate(requiredResourcesContainer);
            _displayedWork.ForceResourcesUpdate();
            
            cancelButton.gameObject.SetActive(true);
        }

        public override void ClosePanel()
        {
            base.ClosePanel();

            // Rows are cleared even when no work was bound, leaving the resource list empty either
            // way.
            repairPanel.ClearPanel();

            // A null work means PreparePanel has not run since the last close, so there is nothing
            // to unsubscribe.
            if (_displayedWork == null)
                return;
            _displayedWork.OnProgressUpdated -= UpdateProgressPercent;
            _displayedWork.ResourceUsed -= UpdateCostProgress;
            _displayedWork = null;

            _displayedVehicle.Health.OnDeath -= ClosePanel;
            _displayedVehicle.Unhighlight();
            _displayedVehicle = null;
        }

        private void UpdateProgressPercent(float percent)
        {
            repairingProgressBar.SetPercentProgressLabel(percent);
        }

        private void OnCancelButtonClicked()
        {
            // Only deletes the displayed repair work; this handler changes no panel state itself.
            _displayedWork.DeleteWork();
        }
    }
}
