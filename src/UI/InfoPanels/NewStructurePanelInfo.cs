/*
 * Drives the info panel for a selected structure. Inject hides every module panel and hands shared
 * services to them. PreparePanel then enables each module from the flags on the structure's Draft,
 * subscribes to its health events, and sets up the footer buttons, tooltips and adapt icon.
 * ClosePanel undoes those subscriptions and disables the modules again. Footer clicks lead to
 * repair, deadaptation, the building menu or the OnDeconstructClicked event. A secondary click on
 * a stored resource sends a discard request for that resource once the structure is done.
 */
using System;
using Gameplay.Buildings;
using Gameplay.GameResources;
using Gameplay.Notifications;
using Gameplay.Rebuilding;
using Gameplay.Rebuilding.StateMachine;
using Gameplay.Rebuilding.Towers;
using Gameplay.Units.Characters;
using Gameplay.Units.Equipment;
using Gameplay.Units.Player.Workers.WorkSystem;
using UI.InfoPanels.NestedUIElements;
using UI.MapIcons;
using UI.ToolTipUIType;
using UI.Tooltips;
using UnityEngine;
using UnityEngine.Events;
using Zenject;
using Cameras;
using Controllers;
using Data.Building;
using TMPro;
using UnityEngine.UI;
using Settings;
using Data.Resorces;
using UI.InfoPanels;

namespace UI.InfoPanels
{
    public class NewStructurePanelInfo : SpecificPanelInfo
    {
        /// <summary>
        /// Raised only by the Deconstruct footer button, and reset to null in ClosePanel, so
        /// listeners must subscribe again each time the panel is prepared.
        /// </summary>
        public event Action OnDeconstructClicked;

        #region UI references

        [SerializeField]
        private AmmoPanel ammoPanel;

        [SerializeField]
        private SearchPanel searchPanel;

        [SerializeField]
        private StoragePanel storagePanel;

        [SerializeField]
        private CreateSquadPanel createSquadPanel;

        [SerializeField]
        private CitizensPanel livingQuartersPanel;

        [SerializeField]
        private WorkersCountChanger workersPanel;

        [SerializeField]
        private ProductionPanel productionPanel;
        
        [SerializeField]
        private ResearchTechnologyPanel researchPanel;
        
        [SerializeField]
        private SelectWeaponPanel selectWeaponPanel;

        [SerializeField]
        private TreatmentPanel treatmentPanel;

        [SerializeField]
        private HealingPanel healingPanel;
        
        [SerializeField]
        private ForecastPanel forecastPanel;

        [SerializeField]
        private TooltipTriggerUI helpBtnTooltipTrigger;

        [SerializeField]
        private PartialIconHeaderSetter partialIconHeaderSetter;

        #endregion

        /// <summary>
        /// Set in PreparePanel and read by ClosePanel and the footer callbacks; ClosePanel does not
        /// clear it, so it keeps pointing at the last shown structure.
        /// </summary>
        private Structure _displayedStructure;
        /// <summary>
        /// Injected and passed to the deconstruction and deadaptation tooltips when they are
        /// initialised in PreparePanel.
        /// </summary>
        private ResourcesDataContainer _resourcesDataContainer;
        /// <summary>
        /// Receives discard requests from HandleResourcePanelSecondaryClicked.
        /// </summary>
        private ResourceDiscardController _resourceDiscardController;

        #region Unity methods

        /// <summary>
        /// Subscribed for the whole lifetime of the object, not per shown structure, and paired
        /// with the unsubscribe in OnDestroy.
        /// </summary>
        private void Awake()
        {
            storagePanel.OnResourcePanelSecondaryClicked += HandleResourcePanelSecondaryClicked;
        }
        
        private void OnDestroy()
        {
            storagePanel.OnResourcePanelSecondaryClicked -= HandleResourcePanelSecondaryClicked;
        }

        #endregion
        
        /// <summary>
        /// Every module starts hidden, so only the modules PreparePanel enables become visible. The
        /// storage panel gets the resource panel pool with 18, the same count the ruined panel
        /// uses.
        /// </summary>
        [Inject]
        public void Inject(SignalBus signalBus, BuildingsDatas buildingsData, Notificator notificator, ResourcePanel.Pool resourcePanelPool, WeaponTranslationContainer weaponTranslationContainer, TreatmentBedPanel.Pool treatmentBedPanelsPool, ResourcesDataContainer resourcesDataContainer, ResourceDiscardController resourceDiscardController)
        {
            ammoPanel.gameObject.SetActive(false);
            searchPanel.gameObject.SetActive(false);
            storagePanel.gameObject.SetActive(false);
            createSquadPanel.gameObject.SetActive(false);
            livingQuartersPanel.gameObject.SetActive(false);
            workersPanel.gameObject.SetActive(false);
            // The workers module fires AssignWorkersSignal through this bus when workers are
            // added, so it must be set before any add button is used.
            workersPanel.SignalBus = signalBus;
            productionPanel.gameObject.SetActive(false);
            researchPanel.gameObject.SetActive(false);
            selectWeaponPanel.gameObject.SetActive(false);
            treatmentPanel.gameObject.SetActive(false);
            healingPanel.gameObject.SetActive(false);
            forecastPanel.gameObject.SetActive(false);

            header.SetBuildingsData(buildingsData);
            header.SetNotificator(notificator);
            storagePanel.InitPanel(resourcePanelPool,18);
            storagePanel.SetParentInfoPanel(this);
            selectWeaponPanel.InitPanel(weaponTranslationContainer);
            treatmentPanel.Init(treatmentBedPanelsPool);
            _resourcesDataContainer = resourcesDataContainer;
            _resourceDiscardController = resourceDiscardController;
        }

        /// <summary>
        /// Unsubscribes under the same conditions PreparePanel subscribed: OnDeath only for
        /// placeable structures, and OnHealthUpdated in every case.
        /// </summary>
        public override void ClosePanel()
        {
            base.ClosePanel();
            
            if (_displayedStructure != null)
            {
                if (_displayedStructure.Draft.IsPlaceableStructure())
                {
                    _displayedStructure.Health.OnDeath -= CloseMe;
                }
                _displayedStructure.Health.OnHealthUpdated -= UpdateRepairButton;
            }

            // Dropping all listeners stops a deconstruct handler from one structure from firing
            // for the next one shown.
            OnDeconstructClicked = null;
            livingQuartersPanel.Disable();
            ammoPanel.Disable();
            searchPanel.Disable();
            workersPanel.Disable();
            productionPanel.Disable();
            researchPanel.Disable();
            createSquadPanel.Disable();
            storagePanel.Disable();
            selectWeaponPanel.Disable();
            treatmentPanel.Disable();
            healingPanel.Disable();
            forecastPanel.Disable();

            // Detaches the handler that PreparePanel attaches for unscavenged abandoned buildings.
            if (_displayedStructure is Building building)
            {
                building.OnScavenged -= footer.DisablePoiIcons;
            }
        }

        #region Panel preparation

        /// <summary>
        /// Left empty, so names passed here have no effect on this panel.
        /// </summary>
        public override void SetName(string arg0)
        {
        }

        /// <summary>
        /// Show panel, pack modules that can by found in the structure.
        /// </summary>
        public override void PreparePanel(Structure structure, Transform transformToCenterCam = null)
        {
            // Base preparation runs first; the rest only configures this panel's own modules and
            // footer.
            base.PreparePanel(structure, transformToCenterCam);

            // Both ids count as abandoned; the non-interactable one also skips the POI icon setup
            // below.
            bool isAbandoned = structure.Draft.Id == "bld_abandoned" ||
                               structure.Draft.Id == "bld_abandond_non_interactable";
            // The listeners are set again on every prepare, and each callback acts on
            // _displayedStructure.
            footer.SetButtonListener(ButtonType.Adapt, OnAdaptCallback);
            footer.SetButtonListener(ButtonType.Deconstruct, OnDeconstructCallback);
            footer.SetButtonListener(ButtonType.Repair, OnRepairCallback);
            footer.SetButtonListener(ButtonType.Deadapt, OnDeadaptCallback);
            
            if (structure.Draft.ShowNextPreviousButtons)
            {
                header.SetNextTooltipId(structure.Draft.NextBtnTooltipId);
                header.SetPreviousTooltipId(structure.Draft.PrevBtnTooltipId);
            }

            // Each module gets the structure and its Draft flag. Treatment and healing also
            // require a Building, so other structure types never show them, and the defence flag
            // drives both the ammo and weapon-selection modules.
            searchPanel.Enable(structure, structure.Draft.HasSearchModule);
            storagePanel.Enable(structure, structure.Draft.HasStorageModule);
            createSquadPanel.Enable(structure, structure.Draft.HasSquadCreationModule);
            livingQuartersPanel.Enable(structure, structure.Draft.HasLivingQuartersModule);
            workersPanel.Enable(structure, structure.Draft.HasWorkersModule);
            productionPanel.Enable(structure, structure.Draft.HasProductionModule);
            researchPanel.Enable(structure, structure.Draft.HasResearchModule);
            ammoPanel.Enable(structure, structure.Draft.HasDefenceModule);
            selectWeaponPanel.Enable(structure, structure.Draft.HasDefenceModule);
            treatmentPanel.Enable(structure, structure.Draft.HasSoldiersTreatmentModule && structure is Building);
            healingPanel.Enable(structure, structure.Draft.HasWorkersTreatmentModule && structure is Building);
            forecastPanel.Enable(structure, structure.Draft.HasWeatherModule);
            
            // Assigned before the health subscriptions so that UpdateRepairButton, called just
            // below, reads this structure.
            _displayedStructure = structure;

            // Health may be null, in which case no health events are subscribed.
            if (_displayedStructure.Health != null)
            {
                if (_displayedStructure.Draft.IsPlaceableStructure())
                {
                    // Only placeable structures close the panel when they die.
                    _displayedStructure.Health.OnDeath += CloseMe;
                }
                
                _displayedStructure.Health.OnHealthUpdated += UpdateRepairButton;
                // The first call syncs the repair button and tooltip with the current health
                // before any event arrives.
                UpdateRepairButton();
            }
            
            helpBtnTooltipTrigger.SetId(structure.Draft.Id);

            // Abandoned structures use the deconstruction tooltip and always have Repair disabled,
            // overriding the state UpdateRepairButton just set.
            if (isAbandoned)
            {
                MonoBehaviourSingleton<TooltipManager>.Instance.GetTooltipByType<DeconstructionTooltip>()
                    .Init(structure, _resourcesDataContainer);
                footer.SetStatusToButton(ButtonType.Repair, false);

                // POI icons are shown only for an interactable abandoned building that is not yet
                // scavenged; OnScavenged later clears them through the footer. Default icons are
                // skipped.
                if (structure is Building b && !b.IsScavenged() &&
                    structure.Draft.Id != "bld_abandond_non_interactable")
                {
                    if (b.PoiMapIcons != null)
                    {
                        b.OnScavenged += footer.DisablePoiIcons;

                        foreach (PoiMapIcon icon in b.PoiMapIcons)
                        {
                            if (icon.IsDefault) continue;
                            
                            footer.SetPoiIcon(icon.IconSpriteRenderer.sprite, icon.GameplayGroup);
                        }
                    }
                }
            }
            else
            {
                // Placeable structures get the deconstruction tooltip, while others get the
                // deadaptation tooltip and lose the Deconstruct button. In both cases Repair is
                // enabled only below max health and Demolish is disabled.
                if (_displayedStructure.Draft.IsPlaceableStructure())
                {
                    MonoBehaviourSingleton<TooltipManager>.Instance.GetTooltipByType<DeconstructionTooltip>()
                        .Init(structure, _resourcesDataContainer);
                    footer.SetStatusToButton(ButtonType.Repair, !_displayedStructure.Health.IsMax);
                    footer.SetStatusToButton(ButtonType.Demolish, false);
                }
                else
                {
                    MonoBehaviourSingleton<TooltipManager>.Instance.GetTooltipByType<DeadaptationTooltip>()
                        .Init(structure, _resourcesDataContainer);
                    footer.SetStatusToButton(ButtonType.Repair, !_displayedStructure.Health.IsMax);
                    footer.SetStatusToButton(ButtonType.Deconstruct, false);
                    footer.SetStatusToButton(ButtonType.Demolish, false);
                }

            }

            // The adapt icon shows only for buildings whose TargetValue is at most 0.99: 0.5 shows
            // it, while 0.995 or 1.0 hides it. Non-buildings always hide it.
            if (structure is Building building)
            {
                if (building.PartialBuildingHandler.TargetValue > 0.99f)
                {
                    partialIconHeaderSetter.SetAdaptIconState(false);
                    return;
                }

                
                partialIconHeaderSetter.SetAdaptIconState(true);
                return;
            }
            
            partialIconHeaderSetter.SetAdaptIconState(false);
        }

        /// <summary>
        /// Only the storage module has resource panels that can be dragged, so only it receives the
        /// block status.
        /// </summary>
        public override void SetDragBlockStatus(bool status)
        {
            storagePanel.SetDragBlockStatusToResourcePanels(status);
        }

        /// <summary>
        /// Updates repair button to see current hp.
        /// </summary>
        private void UpdateRepairButton()
        {
            // Runs on every health update. The repair tooltip is refreshed with GetRepairResources
            // only while repair is possible.
            if (_displayedStructure.Health != null)
            {
                footer.SetStatusToButton(ButtonType.Repair, !_displayedStructure.Health.IsMax);

                if (!_displayedStructure.Health.IsMax)
                {
                    MonoBehaviourSingleton<TooltipManager>.Instance.GetTooltipByType<RepairTooltip>()
                        .UpdateData(_displayedStructure.GetRepairResources());
                }
            }
        }

        #endregion

        #region Callbacks

        /// <summary>
        /// Is called when button for building is clicked.
        /// </summary>
        private void OnAdaptCallback()
        {
            // Closes this panel first, then opens the building menu by invoking its show button's
            // click, but only when the menu is hidden.
            CloseMe();
            if (!InfoPanelController.BuildingMenuCanvas.IsMenuVisible)
            {
                InfoPanelController.BuildingMenuCanvas.ShowBuildingWindowBtn.onClick.Invoke();
            }
        }

        private void OnRepairCallback()
        {
            // Repeated clicks do not restart a repair that is already in progress.
            if (_displayedStructure.IsRepairing == false)
            {
                _displayedStructure.StartRepairing();
            }
        }

        private void OnDeadaptCallback()
        {
            // Only buildings can be deadapted; for other structure types the click does nothing.
            if (_displayedStructure.IsDeadapting == false)
            {
                if (_displayedStructure is Building building)
                {
                    building.StartDeadaptation();
                }
            }
        }
        
        #endregion


        #region Special methods
        
        /// <summary>
        /// Hides all unused panels.
        /// </summary>
        public override void HideUnusedModules()
        {
            // Unlike ClosePanel, this leaves the ammo, storage and weapon-selection modules as
            // they are and keeps every subscription.
            livingQuartersPanel.Disable();
            searchPanel.Disable();
            workersPanel.Disable();
            productionPanel.Disable();
            researchPanel.Disable();
            createSquadPanel.Disable();
            treatmentPanel.Disable();
            healingPanel.Disable();
            forecastPanel.Disable();
        }

        private void OnDeconstructCallback()
        {
            // Null when nothing has subscribed since the last ClosePanel.
            OnDeconstructClicked?.Invoke();
        }

        #endregion
        
        
        /// <summary>
        /// Ignores empty slots and slots whose ID is res_unknown or 0. For a finished structure it
        /// asks the discard controller to discard that resource from the structure's
        /// ResourcesContainer.
        /// </summary>
        private void HandleResourcePanelSecondaryClicked(ResourcePanel resourcePanel)
        {
            if (resourcePanel.ResourceCrate == null)
                return;
            
            if (resourcePanel.ResourceCrate.ResourceID == ResourceID.res_unknown ||
                resourcePanel.ResourceCrate.ResourceID == 0)
                return;

            if (Structure.IsDone)
            {
                _resourceDiscardController.HandleDiscardRequestIn(Structure.ResourcesContainer, 
                    resourcePanel.ResourceCrate.ResourceID);
            }
        }
    }
}
