/*
 * Info panel for a player squad (Group), built on the shared header and footer. Injection creates
 * one SoldierPanel per maximum group size; SetSquad then binds a group, subscribing to its member,
 * swap and status events, filling the storage panels and footer, and adding or removing the
 * vehicle module depending on whether the squad has a vehicle. ClosePanel undoes those
 * subscriptions and clears Squad, so each SetSquad has to be matched by a ClosePanel. While the
 * squad moves, Update refreshes the footer address about once per gameplay second. Button handlers
 * turn into orders on the group or calls to the squad, exchange, split and discard controllers.
 */
using System;
using System.Collections.Generic;
using Cameras;
using Controllers;
using Controllers.Dragging;
using Controllers.Exchange;
using Controllers.Time;
using Gameplay;
using Gameplay.Buildings;
using Gameplay.Core;
using Gameplay.GameResources;
using Gameplay.Rebuilding;
using Gameplay.Units;
using Gameplay.Units.Orders;
using Gameplay.Units.Player;
using Gameplay.Vehicles;
using Language;
using TMPro;
using UI.Buttons;
using UI.InfoPanels.SquadPanelScripts;
using UI.Tooltips;
using UI.ToolTipUIType;
using UnityEngine;
using UnityEngine.UI;
using Utilities;
using Zenject;

namespace UI.InfoPanels
{
    public class SquadPanelInfo : SpecificPanelInfo
    {
        /// <summary>
        /// The buttons on these tooltip triggers are looked up in Awake and given their click
        /// listeners there.
        /// </summary>
        [Header("Tooltip Triggers")] [SerializeField]
        private TooltipTriggerUI disbandTooltipTrigger;
        [SerializeField] private TooltipTriggerUI leaveVehicleTooltipTrigger;
        [SerializeField] private TooltipTriggerUI leaveTooltipTrigger;
        [SerializeField] private VehicleInfoBars vehicleInfoBars;

        [Header("Others")] [SerializeField] private TextMeshProUGUI seatsCount;
        [SerializeField] private TextMeshProUGUI seatsCountLabel;
        [SerializeField] private RectTransform squadMembersParent;
        [SerializeField] private TooltipTriggerUI exchangeTooltipTriggerUI;
        [SerializeField] private Button exchangeButton;
        [SerializeField] private SplitButton splitButton;
        [SerializeField] private Button disbandButton;
        [SerializeField] private Button goToHqButton;
        [SerializeField] private Button repairButton;
        [SerializeField] private Button takeFuelButton;
        [SerializeField] private Image iconSprite;
        [SerializeField] private SquadStoragePanel squadContainerPanel;
        [SerializeField] private SquadStoragePanel vehicleContainerPanel;
        [SerializeField] private TMP_InputField nameInputField;
        [SerializeField] private Transform soldierPanelsParent;
        [SerializeField] private FuelProgressBar fuelProgressBar;
        [SerializeField] private Button ejectButton;
        [SerializeField] private StancesPresenter stancesPresenter;
        [SerializeField] private RectTransform squadRect;
        /// <summary>
        /// The width used by RefreshSquadIcon when the group is walking; vehicleSquadRectWidth is
        /// used otherwise.
        /// </summary>
        [SerializeField] private float regularSquadRectWidth;
        [SerializeField] private float vehicleSquadRectWidth;

        private RectTransform _rectTransfom;

        private const string squadMembersKey = "Code.infoPanels.label.squadMembers";
        private const string squadResourcesTranslationKey = "Code.infoPanels.squadPanel.squadResources";
        private const string vehicleResourcesTranslationKey = "Code.infoPanels.squadPanel.vehicleResources";
        private const string scavengingTranslationKey = "Code.SquadStatus.Scavenging";
        /// <summary>
        /// Resolved from squadMembersKey in Awake and shown as the label of the seat count.
        /// </summary>
        private string squadMembersText;

        public Group Squad { get; private set; }

        private SoldierPanel.Factory _soldierPanelsFactory;
        private SquadsConfig _squadsConfig;
        private SquadsController _squadsController;
        private ExchangeController _exchangeController;
        private DragController _dragController;
        private SquadSplitPreparer _squadSplitPreparer;
        private ResourceDiscardController _resourceDiscardController;

        /// <summary>
        /// Created once in Inject with GroupDraft.MaxSize entries and reused for every squad shown;
        /// the list keeps creation order, and creation order is each panel's order index.
        /// </summary>
        private readonly List<SoldierPanel> _squadSoldierPanels = new List<SoldierPanel>();
        /// <summary>
        /// Gameplay time gathered while the squad moves, which throttles address lookups in
        /// RefreshAddressFooter.
        /// </summary>
        private float _elapsedTime;
        /// <summary>
        /// While false, SetReplenishButton leaves every soldier panel's replenish button hidden.
        /// </summary>
        private bool _canUpdateReplenishButton;
        /// <summary>
        /// The scavengable whose progress event is subscribed, kept so that UpdateHeader can
        /// unsubscribe once the status changes.
        /// </summary>
        private IScavengable _lastScavengable;
        /// <summary>
        /// Warning element returned by the header; while it is null, scavenging progress updates
        /// are ignored.
        /// </summary>
        private WarningPanel _scavengeWarning;
        private string _scavengingText;

        [Inject]
        public void Inject(ResourcePanel.Pool resourcePanelPool, SoldierPanel.Factory soldierPanelsFactory,
            SquadsConfig squadsConfig, SquadsController squadsController, ExchangeController exchangeController,
            DragController dragController, SquadSplitPreparer squadSplitPreparer,
            ResourceDiscardController resourceDiscardController)
        {
            _soldierPanelsFactory = soldierPanelsFactory;
            _squadsConfig = squadsConfig;
            _squadsController = squadsController;
            _exchangeController = exchangeController;
            _dragController = dragController;
            _squadSplitPreparer = squadSplitPreparer;
            _resourceDiscardController = resourceDiscardController;
            header.SetNextTooltipId("Squad_Panel_Next_Btn");
            header.SetPreviousTooltipId("Squad_Panel_Prev_Btn");

            // Both storage panels share the resource panel pool, but only the squad container is
            // told which info panel owns it.
            squadContainerPanel.InitPanel(resourcePanelPool, 0);
            squadContainerPanel.SetParentInfoPanel(this);
            vehicleContainerPanel.InitPanel(resourcePanelPool, 0);
            
            for (int i = 0; i < _squadsConfig.GroupDraft.MaxSize; i++)
            {
                SoldierPanel newSoldierPanel = _soldierPanelsFactory.Create();
                newSoldierPanel.transform.SetParent(soldierPanelsParent, false);
                // Each new panel is moved to the front, so in the hierarchy later panels come
                // before earlier ones; the eject button is moved in front of all of them
                // afterwards.
                newSoldierPanel.transform.SetAsFirstSibling();
                newSoldierPanel.gameObject.SetActive(true);
                newSoldierPanel.SetParentInfoPanel(this);
                // Unsubscribed in OnDestroy; each soldier panel lives as long as this panel does.
                newSoldierPanel.OnReplenishClicked += HandleReplenishClicked;
                newSoldierPanel.name = "newSoldierPanel" + i;
                newSoldierPanel.SetDragController(_dragController);
                newSoldierPanel.SetOrderIndex(i);
                _squadSoldierPanels.Add(newSoldierPanel);
            }
            
            ejectButton.transform.SetAsFirstSibling();
            _elapsedTime = 0;
            _canUpdateReplenishButton = true;

            repairButton.gameObject.SetActive(false);
            
            // These are static events, so the handlers must be removed in OnDestroy or the static
            // events would keep referencing a destroyed panel.
            SquadsController.OnNewSquadSpawned += UpdateSplitButton;
            SquadsController.OnSquadRemoved += UpdateSplitButton;
        }

        private void Awake()
        {
            disbandTooltipTrigger.SetId("Squad_Panel_Disband_Btn");
            leaveTooltipTrigger.SetId("Squad_Panel_Leave_Btn");
            leaveVehicleTooltipTrigger.SetId("Squad_Panel_Leave_Veh_Btn");
            // The two leave triggers run the same handler; AddVehicleModule and
            // RemoveVehicleModule decide which one is visible.
            leaveVehicleTooltipTrigger.GetComponent<Button>().onClick.AddListener(LeaveVehicleInvoke);
            leaveTooltipTrigger.GetComponent<Button>().onClick.AddListener(LeaveVehicleInvoke);
            exchangeTooltipTriggerUI.SetId("Squad_Panel_Next_startExchangeResorces");
            disbandButton.onClick.AddListener(DisbandSquad);
            goToHqButton.onClick.AddListener(GoToHQ);
            repairButton.onClick.AddListener(StartRepair);
            exchangeButton.onClick.AddListener(StartExchange);
            splitButton.Button.onClick.AddListener(StartSplit);
            _rectTransfom = GetComponent<RectTransform>();
            squadMembersText = LEManager.Get(squadMembersKey);
            leaveVehicleTooltipTrigger.gameObject.SetActive(true);
            _scavengingText = LEManager.Get(scavengingTranslationKey);
            squadContainerPanel.OnResourcePanelSecondaryClicked += HandleResourcePanelSecondaryClicked;
            vehicleContainerPanel.OnResourcePanelSecondaryClicked += HandleResourcePanelSecondaryClicked;
        }

        private void Start()
        {
            // Storage names are set in Start, which runs after Awake and Inject have prepared the
            // panels.
            squadContainerPanel.SetStorageName(LEManager.Get(squadResourcesTranslationKey));
            vehicleContainerPanel.SetStorageName(LEManager.Get(vehicleResourcesTranslationKey));
        }

        private void Update()
        {
            // Nothing to update until SetSquad binds a group; ClosePanel sets Squad back to null.
            if (!Squad)
            {
                return;
            }

            RefreshAddressFooter();
        }

        private void RefreshAddressFooter()
        {
            // A squad with no characters keeps its last shown address.
            if (Squad.Characters.Count == 0)
            {
                return;
            }

            // Time is counted only while the squad moves and the panel is open. With 0.4 s steps
            // it reads 0.4, 0.8, 1.2, the address is refreshed and the count restarts at 0, so the
            // 0.2 overshoot is dropped.
            if (Squad.Movement.IsMoving() && !IsPanelClose)
            {
                _elapsedTime += TimeController.GameplayDeltaTime;
                if (_elapsedTime >= 1)
                {
                    // A squad inside a vehicle is located by the vehicle's position, not by its
                    // own movement position.
                    if (Squad.VehicleHandler.HaveVehicle())
                    {
                        footer.SetAddress(GetAddress(Squad.VehicleHandler.Vehicle.Position),
                            Squad.VehicleHandler.Vehicle.Position);
                    }
                    else
                    {
                        footer.SetAddress(GetAddress(Squad.Movement.Position), Squad.Movement.Position);
                    }

                    _elapsedTime = 0;
                }
            }
        }

        private void OnDestroy()
        {
            disbandButton.onClick.RemoveListener(DisbandSquad);
            goToHqButton.onClick.RemoveListener(GoToHQ);
            exchangeButton.onClick.RemoveListener(StartExchange);
            repairButton.onClick.RemoveListener(StartRepair);
            splitButton.Button.onClick.RemoveListener(StartSplit);
            for (int i = 0; i < _squadSoldierPanels.Count; i++)
            {
                _squadSoldierPanels[i].OnReplenishClicked -= HandleReplenishClicked;
            }

            SquadsController.OnNewSquadSpawned -= UpdateSplitButton;
            SquadsController.OnSquadRemoved -= UpdateSplitButton;
            squadContainerPanel.OnResourcePanelSecondaryClicked -= HandleResourcePanelSecondaryClicked;
            vehicleContainerPanel.OnResourcePanelSecondaryClicked -= HandleResourcePanelSecondaryClicked;
        }

        public override void SetIcon(Sprite sprite)
        {
            // The icon Image is optional in this panel, so a missing reference just skips the
            // sprite.
            if (iconSprite != null)
            {
                iconSprite.sprite = sprite;
            }
        }

        public override void SetName(string arg0)
        {
            Squad.SetGroupName(arg0);
        }

        public override void ClosePanel()
        {
            // The base close runs first, so OnClosePanelAction listeners still see the bound Squad
            // before it is unsubscribed and cleared.
            base.ClosePanel();
            if (Squad != null)
            {
                for (int i = 0; i < _squadSoldierPanels.Count; i++)
                {
                    _squadSoldierPanels[i].ClearPanel();
                }

                Squad.CharactersNumberChanged -= UpdateSquadMembers;
                Squad.OnCharactersSwaped -= UpdateSoldiers;
                Squad.PlayerGroupStatusHandler.OnStatusChange -= UpdateHeader;
                // Vehicle listeners are removed only if the squad still has a vehicle;
                // RemoveVehicleModule takes care of the case where the vehicle was already left.
                if (Squad.VehicleHandler.HaveVehicle())
                {
                    Squad.VehicleHandler.Vehicle.Fuel.OnChangeQuantity -= UpdateFuelBar;
                    Squad.VehicleHandler.Vehicle.Health.OnHealthUpdated -= UpdateVehicleHP;
                    takeFuelButton.onClick.RemoveListener(Squad.VehicleHandler.Vehicle.PourFuelToTrunk);
                }

                // Scavenging progress was subscribed through the squad's Enterable in
                // UpdateHeader, so it is unsubscribed the same way here.
                var scavengable = Squad.Enterable as IScavengable;
                if (scavengable != null)
                {
                    if (scavengable.ScavengeWork != null)
                    {
                        scavengable.ScavengeWork.OnProgressChange -= UpdateScavengeProgress;
                    }

                    _lastScavengable = null;
                    _scavengeWarning = null;
                }
            }

            stancesPresenter.RemoveGroup(Squad);
            Squad = null;
        }

        private void UpdateScavengeProgress(float percentages)
        {
            if (_scavengeWarning == null)
            {
                return;
            }

            // Progress comes as a fraction: 0.456 is shown as the scavenging label followed by ":
            // 45.6%".
            _scavengeWarning.SetWarningText($"{_scavengingText}: {percentages * 100:0.0}%");
        }

        public void AddVehicleModule(VehiclesInfo vehiclesInfo)
        {
            // Requires a bound squad that currently has a vehicle; otherwise nothing is shown.
            if (Squad == null || !Squad.VehicleHandler.HaveVehicle())
            {
                return;
            }

            vehicleInfoBars.VehicleInfoPanel.gameObject.SetActive(true);
            // Inside a vehicle the leave-vehicle trigger is shown and the plain leave trigger
            // hidden.
            leaveVehicleTooltipTrigger.gameObject.SetActive(true);
            leaveTooltipTrigger.gameObject.SetActive(false);
            vehicleContainerPanel.gameObject.SetActive(true);
            vehicleContainerPanel.ShowModule(Squad.VehicleHandler.Vehicle.Trunk);
            vehicleContainerPanel.SetDragBlockStatusToResourcePanels(false);
            vehicleContainerPanel.SetSquad(Squad);

            // The repair tooltip data is refreshed before the button appears, so it lists the
            // vehicle's current repair resources.
            if (!Squad.VehicleHandler.Vehicle.Health.IsMax)
            {
                UpdateRepairTooltip();
                repairButton.gameObject.SetActive(true);
            }

            Squad.VehicleHandler.Vehicle.Fuel.OnChangeQuantity += UpdateFuelBar;
            takeFuelButton.gameObject.SetActive(true);
            // Bound to this particular vehicle's method; ClosePanel removes it by name and
            // RemoveVehicleModule drops every listener.
            takeFuelButton.onClick.AddListener(Squad.VehicleHandler.Vehicle.PourFuelToTrunk);
            Squad.VehicleHandler.Vehicle.Health.OnHealthUpdated += UpdateVehicleHP;
            fuelProgressBar.SetVehicle(Squad.VehicleHandler.Vehicle);
            vehicleInfoBars.FillBars(Squad.VehicleHandler.Vehicle, vehiclesInfo);
            UpdateSquadMembers(Squad.Characters.Count);
            RefreshConceptSprite();
            RefreshSquadIcon();
            // Layout is rebuilt last, after all the toggles above have changed which elements are
            // visible.
            RebuildLayout();
        }

        public void RemoveVehicleModule()
        {
            if (Squad == null)
            {
                return;
            }

            // UI reset runs for any bound squad, including a walking squad from SetSquad that
            // never had a vehicle module.
            vehicleContainerPanel.gameObject.SetActive(false);
            vehicleContainerPanel.SetDragBlockStatusToResourcePanels(true);
            takeFuelButton.onClick.RemoveAllListeners();
            takeFuelButton.gameObject.SetActive(false);
            repairButton.gameObject.SetActive(false);
            fuelProgressBar.SetVehicle(null);
            vehicleInfoBars.VehicleInfoPanel.gameObject.SetActive(false);
            leaveVehicleTooltipTrigger.gameObject.SetActive(false);
            leaveTooltipTrigger.gameObject.SetActive(false);
            RefreshConceptSprite();
            RefreshSquadIcon();
            RebuildLayout();
            // Fuel and health events are unsubscribed only if a vehicle is still attached; when it
            // has already been unassigned there is no vehicle left to reach them through.
            if (!Squad.VehicleHandler.HaveVehicle())
            {
                return;
            }

            Squad.VehicleHandler.Vehicle.Fuel.OnChangeQuantity -= UpdateFuelBar;
            Squad.VehicleHandler.Vehicle.Health.OnHealthUpdated -= UpdateVehicleHP;
        }

        public override void RebuildLayout()
        {
            // Forces an immediate layout pass on three rects, with the panel's own rect last, so
            // sizes changed by toggling modules apply within the same frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(vehicleInfoBars.VehicleInfoPanel);
            LayoutRebuilder.ForceRebuildLayoutImmediate(squadMembersParent);
            LayoutRebuilder.ForceRebuildLayoutImmediate(_rectTransfom);
        }

        internal void SetSquad(Group squad, VehiclesInfo vehiclesInfo)
        {
            // Subscriptions below are added without removing earlier ones, so a previously bound
            // squad must be released through ClosePanel first or both stay subscribed.
            Squad = squad;
            squadContainerPanel.SetSquad(squad);
            Squad.CharactersNumberChanged += UpdateSquadMembers;
            Squad.OnCharactersSwaped += UpdateSoldiers;
            Squad.PlayerGroupStatusHandler.OnStatusChange += UpdateHeader;
            // Besides refreshing the warning icon, UpdateHeader subscribes to scavenging progress
            // if the squad is already scavenging.
            UpdateHeader();
            header.FillName(squad.GroupName);
            RefreshConceptSprite();
            RefreshSquadIcon();
            if (Squad.VehicleHandler.HaveVehicle())
            {
                footer.SetAddress(GetAddress(Squad.VehicleHandler.Vehicle.Position), Squad.VehicleHandler.Vehicle.Position);
            }
            else
            {
                footer.SetAddress(GetAddress(Squad.Movement.Position), Squad.Movement.Position);
            }

            squadContainerPanel.ShowModule(squad.ResourcesContainer, false);
            UpdateSquadMembers(Squad.Characters.Count);
            // Hidden by default; AddVehicleModule shows it again only when the vehicle is damaged.
            repairButton.gameObject.SetActive(false);

            if (squad.VehicleHandler.HaveVehicle())
            {
                AddVehicleModule(vehiclesInfo);
            }
            else
            {
                RemoveVehicleModule();
            }

            seatsCountLabel.text = $"{squadMembersText} :";
            RebuildLayout();
            // Split availability depends on the global squad count, so it is checked again
            // whenever a squad is bound.
            UpdateSplitButton();
            stancesPresenter.SetGroup(squad);
        }

        private void RefreshConceptSprite()
        {
            header.SetConceptSprite(Squad.GetIcons().conceptSprite);
        }

        private void RefreshSquadIcon()
        {
            SetIcon(Squad.GetIcons().iconSprite);

            // Walking groups get regularSquadRectWidth and vehicle groups vehicleSquadRectWidth;
            // only the width changes, the height keeps its current value.
            var newRectSize = squadRect.sizeDelta;
            newRectSize.x = Squad.VehicleHandler.IsWalkingGroup ? regularSquadRectWidth : vehicleSquadRectWidth;
            squadRect.sizeDelta = newRectSize;
        }

        private void UpdateFuelBar()
        {
            vehicleInfoBars.UpdateFuelBar();
        }

        private void UpdateVehicleHP()
        {
            vehicleInfoBars.UpdateHPBar();

            // The button changes only when the health state crosses max: it hides once repaired
            // and reappears, with fresh tooltip data, once damaged.
            if (repairButton.gameObject.activeSelf && Squad.VehicleHandler.Vehicle.Health.IsMax)
            {
                repairButton.gameObject.SetActive(false);
            }
            else if (!repairButton.gameObject.activeSelf && !Squad.VehicleHandler.Vehicle.Health.IsMax)
            {
                UpdateRepairTooltip();
                repairButton.gameObject.SetActive(true);
            }
        }

        private void UpdateSquadMembers(int member)
        {
            // Shows current versus maximum members, for example "3 / 6", then rebuilds the soldier
            // panels.
            seatsCount.text = $"{member} / {Squad.Draft.MaxSize}";
            UpdateSoldiers();
        }

        /// <summary>
        /// Overload matching the static squad events' Group parameter; the group itself is ignored.
        /// </summary>
        private void UpdateSplitButton(Group group)
        {
            UpdateSplitButton();
        }

        private void UpdateSplitButton()
        {
            // Split stays enabled while the total squad count is below the limit; with 5 squads
            // and a limit of 5 it is disabled.
            bool isToManySquad = SquadsController.AllSquadCount >= _squadsController.MaxSquadToCreateCount;
            splitButton.SetState(!isToManySquad);
        }

        private void UpdateHeader()
        {
            if (Squad == null)
            {
                Debug.LogWarning("Null squad in squad panel info Update Header");
                return;
            }
            
            PlayerGroupStatusHandler playerGroupStatusHandler = Squad.PlayerGroupStatusHandler;
            // The header decides which warning to show; the returned element is null when none
            // applies.
            _scavengeWarning = header.UpdateWarningIcon(playerGroupStatusHandler);
            if (playerGroupStatusHandler.Status == PlayerGroupStatus.Scavenging)
            {
                // When the enterable cannot be scavenged, _lastScavengable is left unchanged.
                if (!(Squad.Enterable is IScavengable scavengable))
                {
                    return;
                }

                if (scavengable.ScavengeWork != null)
                {
                    scavengable.ScavengeWork.OnProgressChange += UpdateScavengeProgress;
                }

                _lastScavengable = scavengable;
            }
            else if (_lastScavengable != null)
            {
                if (_lastScavengable.ScavengeWork != null)
                {
                    _lastScavengable.ScavengeWork.OnProgressChange -= UpdateScavengeProgress;
                }

                _lastScavengable = null;
                _scavengeWarning = null;
            }
        }

        protected override void CloseMe()
        {
            // Closing this panel goes through the squads controller rather than the base
            // InfoPanelController route.
            _squadsController.OnSquadClicked(Squad, null, false);
        }

        private void UpdateSoldiers()
        {
            // All panels are cleared first, then the first N get characters in list order;
            // characters beyond the panel count get no panel.
            for (int i = 0; i < _squadSoldierPanels.Count; i++)
            {
                _squadSoldierPanels[i].ClearPanel();
            }

            for (int i = 0; i < Squad.Characters.Count; i++)
            {
                if (i < _squadSoldierPanels.Count)
                {
                    _squadSoldierPanels[i].SetSolder(Squad.Characters[i]);                   
                }
            }

            // Every panel, empty ones included, is given the group, so empty slots still know
            // which squad they belong to.
            for (int i = 0; i < _squadSoldierPanels.Count; i++)
            {
                _squadSoldierPanels[i].SetGroup(Squad);
            }
            
            SetReplenishButton();
        }

        private void LeaveVehicleInvoke()
        {
            // A vehicle still travelling is stopped before the squad is unassigned from it.
            if (!Squad.VehicleHandler.Vehicle.Movement.HasReachedDestination())
            {
                Squad.VehicleHandler.Vehicle.StopMoving();
            }

            Squad.VehicleHandler.UnassignVehicle(false);
        }

        private void DisbandSquad()
        {
            Squad.OrdersHandlers.GiveOrder(new DisbandOrder());
        }

        private void HandleReplenishClicked()
        {
            Squad.OrdersHandlers.Replenish();
        }

        private void GoToHQ()
        {
            Squad.OrdersHandlers.GiveOrder(new MoveToBuildingOrder(BuildingsController.MainHeadquarter), true);
        }

        private void StartExchange()
        {
            _exchangeController.StartExchangeProcedure(Squad);
        }

        private void StartSplit()
        {
            _squadSplitPreparer.PrepareSquadForSplit(Squad);
        }

        public void SetSquadMembersDrag(bool isBlocked)
        {
            // A blocked panel also hides its drag handle, not only disables it.
            for (int i = _squadSoldierPanels.Count - 1; i >= 0; i--)
            {
                _squadSoldierPanels[i].DragCaller.SetStatus(isBlocked);
                _squadSoldierPanels[i].DragCaller.gameObject.SetActive(!isBlocked);
            }
        }

        public void HideAndBlockUpdateReplenishButton()
        {
            foreach (SoldierPanel soldierPanel in _squadSoldierPanels)
            {
                soldierPanel.SetReplenishButton(false);
            }

            // Stays blocked until AllowUpdateReplenishButton runs; SetReplenishButton does nothing
            // in between.
            _canUpdateReplenishButton = false;
        }

        public void AllowUpdateReplenishButton()
        {
            _canUpdateReplenishButton = true;
            SetReplenishButton();
        }

        private void SetReplenishButton()
        {
            if (!_canUpdateReplenishButton)
            {
                return;
            }

            // Every button is hidden first, then only the first panel without a character gets
            // one. With six panels and four soldiers, panel index 4 shows it.
            foreach (SoldierPanel soldierPanel in _squadSoldierPanels)
            {
                soldierPanel.SetReplenishButton(false);
            }

            foreach (SoldierPanel soldierPanel in _squadSoldierPanels)
            {
                if (soldierPanel.Character == null)
                {
                    soldierPanel.SetReplenishButton(true);
                    return;
                }
            }
        }

        private void StartRepair()
        {
            // The vehicle is captured first because the next call unassigns it from the squad.
            Vehicle vehicle = Squad.VehicleHandler.Vehicle;
            LeaveVehicleInvoke();
            // The squad panel closes before the repair panel opens for the captured vehicle.
            CloseMe();
            
            vehicle.InitRepairWork(true);
            vehicle.AssignWorkers();
            var panel = (VehicleInRepairPanel)InfoPanelController.Instance
                .ShowInfoPanelType(InfoPanelType.vehicle_in_repair);
            panel.PreparePanel(vehicle);
        }

        private void UpdateRepairTooltip()
        {
            // The tooltip is filled only for a damaged vehicle with a health component.
            if (Squad.VehicleHandler.Vehicle.Health != null && !Squad.VehicleHandler.Vehicle.Health.IsMax)
            {
                TooltipManager.Instance.GetTooltipByType<RepairTooltip>()
                    .UpdateData(Squad.VehicleHandler.Vehicle.GetRepairResources());
            }
        }
        
        private void HandleResourcePanelSecondaryClicked(ResourcePanel resourcePanel)
        {
            if (resourcePanel.ResourceCrate == null)
            {
                return;
            }

            // Empty crates and the unknown or None resource ids cannot be discarded.
            if (resourcePanel.ResourceCrate.ResourceID == ResourceID.res_unknown || resourcePanel.ResourceCrate.ResourceID == ResourceID.None)
            {
                return;
            }

            // Discard requests are forwarded only for holders that are storage panels, using that
            // panel's container.
            if (resourcePanel.ResourcePanelsHolder is StoragePanel storagePanel)
            {
                _resourceDiscardController.HandleDiscardRequestIn(storagePanel.ResourcesContainer, resourcePanel.ResourceCrate.ResourceID);
            }
        }
    }
}
