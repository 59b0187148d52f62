/*
 * Drives the header strip of an info panel: the name field, concept image, icon, integrity bar,
 * next/previous arrows, help tooltip and warning list. Init caches the tooltip triggers and wires
 * the close and name-edit events, and SetBuildingsData and SetNotificator supply what later calls
 * read. Each ShowModule overload records a structure, vehicle or area work as the notification
 * source, fills the matching visuals and subscribes CheckWarnings to the notificator, so warnings
 * are recomputed whenever notifications update. OnPanelClose reverses this: it hides the integrity
 * bar, clears the arrow listeners, unsubscribes and drops the source. Squad-status warnings and
 * caller-supplied warnings share the same container, where each entry is keyed by a string id.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using GameInput;
using Gameplay.Buildings;
using Gameplay.Mood;
using Gameplay.Notifications;
using Gameplay.Rebuilding;
using Gameplay.Rebuilding.StateMachine;
using Gameplay.Units.Workers;
using Gameplay.Vehicles;
using Data.Building;
using Language;
using UI.Tooltips;
using Gameplay.Units.Player;
using Gameplay;
using UITools;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace UI.InfoPanels
{
    using AreaWork = Gameplay.Units.Workers.AreaWork;

    public class InfoPanelHeader : MonoBehaviour
    {
        /// <summary>
        /// Each translation key also serves as the warning id in the container, so one string both
        /// looks up the text and lets RemoveWarning find the entry later.
        /// </summary>
        const string NoWorkersTranslationKey = "Code.structureWarning.NoWorkers";
        const string NoResourcesTranslationKey = "Code.structureWarning.NoResources";
        const string NoSpaceTranslationKey = "Code.structureWarning.NoSpaceInStockroom";
        const string NoPathTranslationKey = "Code.Warning.NoPath";
        /// <summary>
        /// Prefix to which the status enum name is appended when looking up the squad text; the
        /// bare prefix is the single warning id shared by all statuses.
        /// </summary>
        const string SquadStatusTranslationKey = "Code.SquadStatus.";
        const string WinterTranslationKey = "Code.structureWarning.Winter";

        [Header("Buttons")]
        [SerializeField] private Button closeBtn;
        [SerializeField] private GameObject arrowsPanel;
        [SerializeField] private Button nextPanelBtn;
        [SerializeField] private Button previousPanelBtn;
        [SerializeField] private Button helpBtn;
        [SerializeField] private Button editNameBtn;

        [Header("Name InputField")]
        [SerializeField] private InputFieldSwitchComponent inputFieldSwitchComponent;
        [SerializeField] private InputFieldHandler inputFieldHandler;

        [Header("Graphics")]
        [SerializeField] private Image conceptImage;
        [SerializeField] private RawImage conceptRawImage;
        [SerializeField] private Image iconImage;

        [Header("Other")]
        [SerializeField] private HPPanel integrityPanel;
        
        [Header("Warnings")]
        [SerializeField] private WarningsContainer _warningsContainer;

        private List<IClickable> _allClickableOfType;

        /// <summary>
        /// Set only when a ShowModule call opened the integrity bar, so OnPanelClose calls
        /// integrityPanel.OnPanelClose only in that case.
        /// </summary>
        private bool _integrityShown;
        
        private TooltipTriggerUI _nextObjectTooltipTrigger;
        private TooltipTriggerUI _previousObjectTooltipTrigger;
        private TooltipTriggerUI _helpTooltipTrigger;

        private IHasLoopingList _panelLoopingListOwner;

        /// <summary>
        /// Set through FillName and invoked at the end of each name edit; a FillName call without a
        /// callback keeps the previous one.
        /// </summary>
        private Action<string> OnChangeName;

        private Structure _displayedStructure;
        private BuildingsDatas _buildingsData;
        private Notificator _notificator;

        /// <summary>
        /// Object whose state CheckWarnings queries; while it is null, CheckWarnings returns
        /// without touching the warnings.
        /// </summary>
        private INotificationSource _notificationSource;

        public void SetIntegrityVisibility(bool isVisible)
        {
            integrityPanel.gameObject.SetActive(isVisible);
        }

        public void SetArrowsVisibility(bool isVisible)
        {
            arrowsPanel.SetActive(isVisible);
        }

        /// <summary>
        /// Adds listeners to the close button and the end-edit event, so calling it a second time
        /// would register them twice.
        /// </summary>
        public void Init(UnityEngine.Events.UnityAction closeCallback)
        {
            closeBtn.onClick.AddListener(closeCallback);
            inputFieldSwitchComponent.OnEndEdit += LockEditingName;
            // Resets the concept graphics, so the raw image stays hidden until SetConceptTexture
            // enables it.
            conceptImage.material = null;
            conceptRawImage.enabled = false;

            integrityPanel.gameObject.SetActive(false);

            // The tooltip triggers are cached here, so SetNextTooltipId, SetPreviousTooltipId and
            // ShowModule(string) depend on Init having run first.
            _nextObjectTooltipTrigger = nextPanelBtn.gameObject.GetComponent<TooltipTriggerUI>();
            _previousObjectTooltipTrigger = previousPanelBtn.gameObject.GetComponent<TooltipTriggerUI>();
            _helpTooltipTrigger = helpBtn.gameObject.GetComponent<TooltipTriggerUI>();

            _warningsContainer.Clear();
        }

        private void OnDestroy()
        {
            inputFieldSwitchComponent.OnEndEdit -= LockEditingName;
        }

        public void SetBuildingsData(BuildingsDatas buildingsData){
            _buildingsData = buildingsData;
        }

        public void SetNotificator(Notificator notificator)
        {
            _notificator = notificator;
        }

        public void SetInputFieldHandler(KeyboardControllersManager keyboardControllersManager)
        {
            inputFieldHandler.Construct(keyboardControllersManager);
        }

        /// <summary>
        /// For a deconstructing structure, the name, sprite, icon and arrows keep whatever was
        /// shown before, but integrity and warnings still refresh. A null structure, or one with no
        /// Draft, only replaces _displayedStructure.
        /// </summary>
        public void ShowModule(Structure displayedStructure)
        {
            _displayedStructure = displayedStructure;

            if (displayedStructure != null && displayedStructure.Draft != null)
            {
                if (!displayedStructure.StateMachine.IsDeconstructing)
                {
                    FillName(displayedStructure.GetName());
                    SetConceptSprite(displayedStructure.Draft.ConceptSprite);
                    iconImage.sprite = displayedStructure.Draft.PoiSprite;
                    nextPanelBtn.gameObject.SetActive(displayedStructure.Draft.ShowNextPreviousButtons);
                    previousPanelBtn.gameObject.SetActive(displayedStructure.Draft.ShowNextPreviousButtons);
                }

                if (displayedStructure.Draft.ShowStructuralIntegrity)
                {
                    integrityPanel.gameObject.SetActive(true);
                    integrityPanel.ShowModule(displayedStructure.Health);
                    _integrityShown = true;
                }
                else
                {
                    integrityPanel.gameObject.SetActive(false);
                    _integrityShown = false;
                }
                // Without a notificator, no structure warnings appear. Otherwise CheckWarnings
                // runs once now for the current state and then on each notification update until
                // OnPanelClose unsubscribes it.
                if (_notificator != null)
                {
                     _notificationSource = displayedStructure;
                    CheckWarnings();
                    _notificator.OnNotificationsUpdated += CheckWarnings;
                }
            }
        }

        /// <summary>
        /// The help text is passed to the help button's tooltip trigger as its id.
        /// </summary>
        public void ShowModule(string helpText)
        {
            _helpTooltipTrigger.SetId(helpText);
        }

        /// <summary>
        /// Vehicles always show the integrity bar and then register as the warning source; the name
        /// and images are left to the caller.
        /// </summary>
        public void ShowModule(Vehicle vehicle)
        {
            integrityPanel.gameObject.SetActive(true);
            integrityPanel.ShowModule(vehicle.Health);
            _integrityShown = true;
            _notificationSource = vehicle;
            
            
            if (_notificator != null)
            {
                CheckWarnings();
                _notificator.OnNotificationsUpdated += CheckWarnings;
            }
        }
        
        /// <summary>
        /// Area work only becomes the warning source; the integrity bar and the visuals are left
        /// unchanged.
        /// </summary>
        public void ShowModule(AreaWork areaWork)
        {
            _notificationSource = areaWork;
            if (_notificator != null)
            {
                CheckWarnings();
                _notificator.OnNotificationsUpdated += CheckWarnings;
            }
        }

        public void SetNextTooltipId(string tooltipId)
        {
            _nextObjectTooltipTrigger.SetId(tooltipId);
        }

        public void SetPreviousTooltipId(string tooltipId)
        {
            _previousObjectTooltipTrigger.SetId(tooltipId);
        }

        /// <summary>
        /// The structure's name comes from the input field's current text, while OnChangeName
        /// receives the string passed in by the end-edit event.
        /// </summary>
        private void LockEditingName(string arg0)
        {
            if (_displayedStructure != null)
            {
                _displayedStructure.SetName(inputFieldSwitchComponent.Text);
            }

            OnChangeName?.Invoke(arg0);
        }
        
        /// <summary>
        /// Each warning is added when its notificator check is true and removed otherwise, so
        /// repeated calls keep the container in step with the source instead of leaving stale
        /// entries.
        /// </summary>
        private void CheckWarnings()
        {
            if (_notificationSource == null)
            {
                return;
            }
            
            if (_notificator.ShouldShowNoWorkers(_notificationSource))
            {
                _warningsContainer.AddWarning(NoWorkersTranslationKey, LEManager.Get(NoWorkersTranslationKey), null);
            }
            else
            {
                _warningsContainer.RemoveWarning(NoWorkersTranslationKey);
            }
            
            if (_notificator.ShouldShowWinter(_notificationSource))
            {
                _warningsContainer.AddWarning(WinterTranslationKey, LEManager.Get(WinterTranslationKey), null);
            }
            else
            {
                _warningsContainer.RemoveWarning(WinterTranslationKey);
            }
            
            // Removed before the check, so a re-added entry always carries the text for the
            // resource reported now rather than an earlier one.
            _warningsContainer.RemoveWarning(NoResourcesTranslationKey);
            
            if (_notificator.ShouldShowNoResources(_notificationSource, out var resource))
            {
                // The text is the translated warning, a space, and then the translation looked up
                // by the resource enum's name.
                _warningsContainer.AddWarning(NoResourcesTranslationKey, LEManager.Get(NoResourcesTranslationKey) + " " + LEManager.Get(resource.ToString()), null);
            }
            
            if (_notificator.ShouldShowSpaceInStockroom(_notificationSource))
            {
                _warningsContainer.AddWarning(NoSpaceTranslationKey, LEManager.Get(NoSpaceTranslationKey), null);
            }
            else
            {
                _warningsContainer.RemoveWarning(NoSpaceTranslationKey);
            }
            
            if (_notificator.ShouldShowNoPath(_notificationSource))
            {
                _warningsContainer.AddWarning(NoPathTranslationKey, LEManager.Get(NoPathTranslationKey), null);
            }
            else
            {
                _warningsContainer.RemoveWarning(NoPathTranslationKey);
            }
        }

        /// <summary>
        /// Clears the old arrow targets, then captures the current object's neighbours once. They
        /// are not re-queried on click. When either neighbour is null, or the next one is the
        /// current object itself (for example, a one-element list), no listener is added and the
        /// arrows do nothing.
        /// </summary>
        public void SetPanelLooping(IHasLoopingList loopingListOwner,IClickable currentDisplayedObject)
        {
            _panelLoopingListOwner = loopingListOwner;
            
            nextPanelBtn.onClick.RemoveAllListeners();
            previousPanelBtn.onClick.RemoveAllListeners();

            var nextObject = loopingListOwner.GetNextElement(currentDisplayedObject);
            var previousObject = loopingListOwner.GetPreviousElement(currentDisplayedObject);

            if (nextObject != null && previousObject != null && nextObject != currentDisplayedObject)
            {
                nextPanelBtn.onClick.AddListener(() => SwapDisplayedObject(nextObject));
                previousPanelBtn.onClick.AddListener(() => SwapDisplayedObject(previousObject));
            }
        }

        /// <summary>
        /// Undoes the ShowModule setup: it hides the integrity bar if it was shown, unbinds the
        /// arrows, stops warning refreshes and clears the source, so a later CheckWarnings call
        /// returns early.
        /// </summary>
        public void OnPanelClose()
        {
            if (_integrityShown)
            {
                integrityPanel.OnPanelClose();
                _integrityShown = false;
                integrityPanel.gameObject.SetActive(false);
            }

            nextPanelBtn.onClick.RemoveAllListeners();
            previousPanelBtn.onClick.RemoveAllListeners();

            if (_notificator != null)
            {
                _notificator.OnNotificationsUpdated -= CheckWarnings;
            }
            _notificationSource = null;
        }

        /// <summary>
        /// Returns the warning panel only for Scavenging; Attack and Idle clear the squad warning,
        /// and statuses missing from the config leave it untouched.
        /// </summary>
        public WarningPanel UpdateWarningIcon(PlayerGroupStatusHandler playerGroupStatusHandler)
        {
            if (ColorsMaterialsConfig.Instance.dictionaryColors.SquadStatus.ContainsKey(playerGroupStatusHandler.Status))
            {
                if (playerGroupStatusHandler.Status == PlayerGroupStatus.Attack ||
                    playerGroupStatusHandler.Status == PlayerGroupStatus.Idle)
                {
                    _warningsContainer.RemoveWarning(SquadStatusTranslationKey);
                    return null;
                }
                
                var statusSprite = ColorsMaterialsConfig.Instance.dictionaryColors.SquadStatus[playerGroupStatusHandler.Status].statusSprite;
                // All statuses share one id, so removing first replaces the previous status entry
                // instead of stacking a second one.
                _warningsContainer.RemoveWarning(SquadStatusTranslationKey);
                _warningsContainer.AddWarning(SquadStatusTranslationKey, LEManager.Get(SquadStatusTranslationKey + playerGroupStatusHandler.Status.ToString()), statusSprite);

                if (playerGroupStatusHandler.Status == PlayerGroupStatus.Scavenging)
                {
                    return _warningsContainer.GetWarning(SquadStatusTranslationKey);
                }
            }

            return null;
        }
        
        public void AddWarning(string id, string warningText)
        {
            _warningsContainer.AddWarning(id, warningText, null);
        }
        
        public void RemoveWarning(string id)
        {
            _warningsContainer.RemoveWarning(id);
        }

        /// <summary>
        /// The camera is centred only on objects that implement IInfoPanelClickable; every object
        /// then opens its own info panel.
        /// </summary>
        private void SwapDisplayedObject(IClickable newObject)
        {
            if (newObject is IInfoPanelClickable infoPanelClickable)
            {
                infoPanelClickable.CentralizeCameraOnSelf(); 
            }
            
            newObject.ShowInfoPanel();
        }

        /// <summary>
        /// The parameter shadows the field of the same name, hence the this qualifier; passing null
        /// leaves the stored callback as it was.
        /// </summary>
        public void FillName(string name,Action<string> OnChangeName = null)
        {
            inputFieldSwitchComponent.SetInputFieldText(name);
            if(OnChangeName != null)
                this.OnChangeName = OnChangeName;
        }

        public void HideEditNameBtn()
        {
            editNameBtn.gameObject.SetActive(false);
        }

        public void HideNextPrevButtons()
        {
            nextPanelBtn.gameObject.SetActive(false);
            previousPanelBtn.gameObject.SetActive(false);
        }

        /// <summary>
        /// With no structure or no Draft (for example, vehicle or area-work panels), both arrows
        /// are shown; otherwise the Draft's flag decides.
        /// </summary>
        public void TryShowNextPrevButtons()
        {
            if (_displayedStructure != null && _displayedStructure.Draft != null)
            {
                nextPanelBtn.gameObject.SetActive(_displayedStructure.Draft.ShowNextPreviousButtons);
                previousPanelBtn.gameObject.SetActive(_displayedStructure.Draft.ShowNextPreviousButtons);
            }
            else
            {
                nextPanelBtn.gameObject.SetActive(true);
                previousPanelBtn.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// For an abandoned or ruined Building, newSprite is ignored and the sprite comes from
        /// _buildingsData, so SetBuildingsData must have been called by then. Any other structure,
        /// or no structure, uses newSprite.
        /// </summary>
        public void SetConceptSprite(Sprite newSprite)
        {
            if (IsAbandonedOrRuined() && _displayedStructure is Building)
            {
                conceptImage.sprite = _buildingsData.GetSpriteForAbandonedBuilding(_displayedStructure);
            }
            else
            {
                conceptImage.sprite = newSprite;
            }
        }

        /// <summary>
        /// Enables the raw image on top of the regular concept image; only Init and
        /// ClearConceptsSprite disable it again.
        /// </summary>
        public void SetConceptTexture(Texture texture)
        {
            conceptRawImage.texture = texture;
            conceptRawImage.enabled = true;
        }
        
        /// <summary>
        /// False when no structure is shown; otherwise it reads the state type of the structure's
        /// current state-machine state.
        /// </summary>
        private bool IsAbandonedOrRuined()
        {
            return _displayedStructure != null && (_displayedStructure.StateMachine.CurrentState.StateType == StructureStateType.Abandoned ||
                                                   _displayedStructure.StateMachine.CurrentState.StateType == StructureStateType.Ruined);
        }

        /// <summary>
        /// Resets both concept graphics to the blank state that Init sets up.
        /// </summary>
        public void ClearConceptsSprite()
        {
            conceptImage.sprite = null;
            conceptImage.material = null;
            conceptRawImage.texture = null;
            conceptRawImage.enabled = false;
        }

        public void SetIcon(Sprite iconSprite)
        {
            iconImage.sprite = iconSprite;
        }
    }
}
