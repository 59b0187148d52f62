/*
 * Shows the info panel for one abandoned or damaged vehicle and offers a repair action.
 * SetVehicleObject fills the header, recovery panel, health bars, trunk contents and address from
 * the vehicle. It also decides whether the repair button is shown and subscribes to the vehicle's
 * health and repair-end events. ClosePanel removes those same handlers and clears the highlight.
 * While the panel is open, each health change re-evaluates the button, and pressing the button
 * hands the vehicle over to the in-repair panel.
 */
using Controllers;
using Gameplay.GameResources;
using Gameplay.Vehicles;
using Language;
using UI.InfoPanels.NestedUIElements;
using UI.Panels.WorksPanels;
using UI.ToolTipUIType;
using UI.Tooltips;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace UI.InfoPanels
{
    public class AbandonedVehiclePanelInfo : SpecificPanelInfo
    {
        /// <summary>
        /// Vehicle currently shown, set by SetVehicleObject; every handler reads it, so they depend
        /// on SetVehicleObject having run.
        /// </summary>
        private Vehicle _vehicle;
        
        [SerializeField] private RectTransform rectTransform;
        [SerializeField] private StoragePanel resourcesContainerPanel;
        [SerializeField] private VehicleInfoBars vehicleInfoBars;
        [SerializeField] private SearchPanel recoveryPanel;
        [SerializeField] private Button repairButton;
        private const string defaultVehicleNameKey = "VehicleDefaultNames.Name.Default";
        
        /// <summary>
        /// Runs on injection, so the button starts hidden and only SetVehicleObject or
        /// UpdateVehicleHP can show it.
        /// </summary>
        [Inject]
        public void Inject(ResourcePanel.Pool resourcePanelPool)
        {
            resourcesContainerPanel.InitPanel(resourcePanelPool, 18);
            repairButton.onClick.AddListener(StartRepair);
            repairButton.gameObject.SetActive(false);
        }
        
        public override void SetName(string arg0)
        {
            _vehicle.SetName(arg0);
        }

        public Vehicle GetCurrentVehicle()
        {
            return _vehicle;
        }
        
        internal void SetVehicleObject(Vehicle vehicle, VehiclesInfo vehiclesInfo)
        {
            _vehicle = vehicle;

            // Looks up a name for this vehicle type; a result equal to the key itself counts as no
            // entry, and the generic default name is used instead.
            string defaultName = "VehicleDefaultNames.Name." + vehicle.Data.GetVehicleType();
            string newName = LEManager.Get(defaultName, true);
            if (newName == defaultName)
            {
                newName = LEManager.Get(defaultVehicleNameKey, false);
            }

            header.FillName(newName);

            recoveryPanel.ShowModule(vehicle);
            vehicleInfoBars.FillBars(vehicle, vehiclesInfo);
            // The second argument is true only when the vehicle state equals the enum's default
            // value.
            resourcesContainerPanel.ShowModule(vehicle.Trunk, vehicle.VehicleState == default(Vehicle.VehicleStates));
            header.SetConceptSprite(vehicle.Data.GroupIcons.conceptSprite);
            
            footer.SetAddress(GetAddress(vehicle.Position), vehicle.Position);
            // Repair is offered only when health is below max, the state is Recovered or
            // BrokenDown, and the position is not on an expedition.
            repairButton.gameObject.SetActive(!_vehicle.Health.IsMax &&
                                              (_vehicle.VehicleState == Vehicle.VehicleStates.Recovered ||
                                               _vehicle.VehicleState == Vehicle.VehicleStates.BrokenDown) &&
                                              !Expedition.ExpeditionGrid.IsOnExpedition(vehicle.Position));

            // Both handlers stay attached until ClosePanel removes them.
            _vehicle.Health.OnHealthUpdated += UpdateVehicleHP;

            UpdateRepairTooltip();

            _vehicle.OnRepairEnd += recoveryPanel.ShowModule;
            // Rebuilds the layout now so the panel size matches the content filled in this frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
        }
        
        public override void ClosePanel()
        {
            base.ClosePanel();
            
            _vehicle.Unhighlight();
            recoveryPanel.OnPanelClose();
            _vehicle.Health.OnHealthUpdated -= UpdateVehicleHP;
            _vehicle.OnRepairEnd -= recoveryPanel.ShowModule;
        }

        /// <summary>
        /// Hides the button before starting the work so it cannot be pressed again. It then starts
        /// the repair, assigns workers and opens the in-repair panel prepared with the same
        /// vehicle.
        /// </summary>
        private void StartRepair()
        {
            if (MonoBehaviourSingleton<InfoPanelController>.Instance.CurrentDisplayedPanel == this)
            {
                MonoBehaviourSingleton<InfoPanelController>.Instance.CloseCurrentPanel(this);
            }
            repairButton.gameObject.SetActive(false);
            _vehicle.InitRepairWork(true);
            _vehicle.AssignWorkers();
            VehicleInRepairPanel inRepairPanel = MonoBehaviourSingleton<InfoPanelController>.Instance
                .ShowInfoPanelType(InfoPanelType.vehicle_in_repair,null,null,true)as VehicleInRepairPanel;
            inRepairPanel.PreparePanel(_vehicle);
        }

        /// <summary>
        /// Runs on every health change and hides the button once health is full. When health drops
        /// and the vehicle is not on an expedition, it refreshes the tooltip and shows the button
        /// again. Unlike SetVehicleObject, it does not check the vehicle state.
        /// </summary>
        private void UpdateVehicleHP()
        {
            vehicleInfoBars.UpdateHPBar();
            if (repairButton.gameObject.activeSelf && _vehicle.Health.IsMax)
            {
                repairButton.gameObject.SetActive(false);
                return;
            }

            if (!repairButton.gameObject.activeSelf && !_vehicle.Health.IsMax &&
                !Expedition.ExpeditionGrid.IsOnExpedition(_vehicle.Position))
            {
                UpdateRepairTooltip();
                repairButton.gameObject.SetActive(true);
            }
            
        }

        /// <summary>
        /// Sends the current repair resource cost to the shared RepairTooltip, only while the
        /// vehicle is damaged.
        /// </summary>
        private void UpdateRepairTooltip()
        {
            if (_vehicle.Health != null && !_vehicle.Health.IsMax)
            {
                TooltipManager.Instance.GetTooltipByType<RepairTooltip>()
                    .UpdateData(_vehicle.GetRepairResources());
            }
        }
    }
}
