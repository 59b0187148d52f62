/*
 * Builds and drives the building menu: a toggle button, a header with a close button, a main
 * window of section buttons, and an expanding window that shows the chosen section's view buttons.
 * Init spawns everything once, using the BuildingMenuView prefabs and the section list in
 * BuildingsDatas. The toggle button then opens and closes the windows, and picking a section
 * button swaps which view buttons are visible. Which view buttons are shown and which are
 * clickable follows the save data's content states. These are re-applied on each section switch
 * and on each state-change event.
 */
using System;
using System.Collections.Generic;
using Controllers;
using Data;
using Data.Building;
using Gameplay.Research;
using Gameplay.Rebuilding.Farmlands;
using Gameplay.Rebuilding.Gates;
using Gameplay.Rebuilding.Towers;
using Gameplay.Rebuilding.Walls;
using Language;
using TMPro;
using UI.AreaWork;
using UI.Tooltips;
using UI.ToolTipUIType;
using UITools;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Utilities.Extensions;
using Zenject;
using BuildingMenu;

namespace UI
{
    [RequireComponent(typeof(Canvas), typeof(CanvasScaler), typeof(GraphicRaycaster))]
    public class BuildingMenuCanvas : HiddenUIObject
    {
        [SerializeField] private BuildingMenuView buildingPanelView;
        [SerializeField] private ComplexWindowAnimator complexWindowAnimator;

        /// <summary>
        /// Created in SpawnUIElements, so it is null until Init has run.
        /// </summary>
        public Button ShowBuildingWindowBtn { get; private set; }

        /// <summary>
        /// Called with true when the menu opens and false when it actually closes.
        /// </summary>
        public Action<bool> OnSetEnabled;

        [Inject] private BuildingsController _buildingsController;
        [Inject] private FarmlandsController _farmlandsController;
        [Inject] private WallsController _wallsController;
        [Inject] private GatesController _gatesController;
        [Inject] private TowersController _towersController;

        [Inject] private AreaWorkMenuCanvas _areaWorkMenu;
        [Inject] private CitizensPanelCanvas _citizensPanelCanvas;

        [Inject] private ResearchController _researchController;

        private RectTransform _actionWindow;
        private ExpandingBuildingWindow _expandingActionWindow;
        private GameObject _resizedHeader;
        /// <summary>
        /// The section whose view buttons fill the expanding window; it starts as the first section
        /// and is replaced by ShowExpandingButtons. At least one section must exist, because
        /// opening the menu reads its Id.
        /// </summary>
        private BuildingMenuWindow _activeWindowSection;
        private BuildingButton buildingButton;
        /// <summary>
        /// Reads activeSelf of the action window only; the expanding window and header are switched
        /// on and off together with it.
        /// </summary>
        public bool IsMenuVisible => _actionWindow.gameObject.activeSelf;
        /// <summary>
        /// Section buttons in the main window; clicking one unselects all of them and then selects
        /// the one with the clicked id.
        /// </summary>
        private readonly List<ButtonWithIcon> _mainSectionButtons = new();
        /// <summary>
        /// View buttons from every section share this list, so a click or a cursor deselect
        /// unselects them all.
        /// </summary>
        private readonly List<ButtonWithIcon> _expandingSectionButtons = new();

        protected override void Init()
        {
            base.Init();
            
            SpawnUIElements();
        }

        private void Start()
        {
            // Subscriptions are skipped outside play mode; OnDestroy uses the same guard, so every
            // subscribe has a matching unsubscribe.
            if (!Application.isPlaying)
                return;
            
            SaveHandler.SaveData.ContentStateController.OnContentStateChanged +=
                UpdateStateChangedContent;
            // When a placement cursor is deselected, the highlighted view buttons are cleared.
            _buildingsController.AdaptCursor.OnDeselect += UnselectButtons;
            _farmlandsController.FarmlandCursor.OnDeselect += UnselectButtons;
            _wallsController.WallCursor.OnDeselect += UnselectButtons;
            _towersController.TowerCursor.OnDeselect += UnselectButtons;
            
            // Passes the research controller to the adapt-building tooltip so that tooltip can use
            // it.
            TooltipManager.Instance
                .GetTooltipByType<AdaptBuildingPanelTooltip>().AddResearchController(_researchController);
        }

        private void OnDestroy()
        {
            if (!Application.isPlaying)
                return;
            
            SaveHandler.SaveData.ContentStateController.OnContentStateChanged -=
                UpdateStateChangedContent;
            _buildingsController.AdaptCursor.OnDeselect -= UnselectButtons;
            _farmlandsController.FarmlandCursor.OnDeselect -= UnselectButtons;
            _wallsController.WallCursor.OnDeselect -= UnselectButtons;
            _towersController.TowerCursor.OnDeselect -= UnselectButtons;
        }

        private void UnselectButtons()
        {
            // This parameterless overload exists so it can be subscribed to the cursors'
            // OnDeselect events; it touches only the expanding-section buttons.
            UnselectButtons(_expandingSectionButtons);
        }

        private void SpawnUIElements()
        {
            _resizedHeader = Instantiate(buildingPanelView.ResizedMainHeader, transform);
            _resizedHeader.GetComponentInChildren<Button>().onClick.AddListener(HideBuildingMenu);

            ShowBuildingWindowBtn = Instantiate(buildingPanelView.ShowWindowBtnPrefab, transform).GetComponent<Button>();
            // The spawned toggle button both opens and closes the menu, depending on whether the
            // action window is active.
            ShowBuildingWindowBtn.onClick.AddListener(ChangeActionWindowState);
            buildingButton = ShowBuildingWindowBtn.GetComponent<BuildingButton>();

            _actionWindow = Instantiate(buildingPanelView.ActionWindowPrefab, transform).GetComponent<RectTransform>();
            _expandingActionWindow = Instantiate(buildingPanelView.ExpandingActionWindowPrefab, transform);

            // Section buttons are spawned while the windows are still active, so their layout can
            // be measured next.
            SpawnMainActions();
            // Forces the layout pass now, so the action window's height already includes the
            // buttons just spawned before that height is copied.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_actionWindow);

            var expandingRectT = _expandingActionWindow.GetComponent<RectTransform>();
            // Only the height is copied, so both windows line up in height while each keeps its
            // own width.
            expandingRectT.sizeDelta = new Vector2(expandingRectT.sizeDelta.x, _actionWindow.sizeDelta.y);
            _expandingActionWindow.gameObject.SetActive(false);
            // Everything starts hidden; ChangeActionWindowState turns it all on together.
            _actionWindow.gameObject.SetActive(false);
            _resizedHeader.gameObject.SetActive(false);

            var expandingWindowGroup = _expandingActionWindow.GetComponent<CanvasGroup>();
            var actionWindowGroup = _actionWindow.GetComponent<CanvasGroup>();
            var resizedGroup = _resizedHeader.GetComponent<CanvasGroup>();

            // All three groups fade in together whenever MakeShowAnim runs.
            complexWindowAnimator.AddCanvasGroup(expandingWindowGroup);
            complexWindowAnimator.AddCanvasGroup(actionWindowGroup);
            complexWindowAnimator.AddCanvasGroup(resizedGroup);
        }

        public void HideBuildingMenu()
        {
            // The guard means OnSetEnabled(false) fires only on a real open-to-closed change, even
            // though this method is hooked to several buttons.
            if (!_actionWindow.gameObject.activeSelf)
                return;

            _actionWindow.gameObject.SetActive(false);
            _expandingActionWindow.gameObject.SetActive(false);

            _resizedHeader.gameObject.SetActive(false);

            buildingButton.SetActiveState(false);

            OnSetEnabled?.Invoke(false);
        }

        private void SpawnMainActions()
        {
            BuildingsDatas buildingsDatas = BuildingsDatas.Instance;
            int buildingMenuSectionCount = buildingsDatas.BuildingMenuSectionCount;
            // Builds one window per section; each placeable object in a section becomes one view
            // button.
            for (int i = 0; i < buildingMenuSectionCount; i++)
            {
                BuildingMenuSection buildingMenuSection = buildingsDatas.GetBuildingMenuSection(i);
                BuildingMenuWindow windowSection = 
                    CreateSectionWindow<BuildingMenuWindow>(buildingMenuSection.SectionId);
                for (int j = 0; j < buildingMenuSection.PlaceableObjectCount; j++)
                {
                    PlaceableObjectDraft placeableObjDraft = buildingMenuSection.GetPlaceableObject(j);
                    // Each view button gets two click handlers. The first hides the menu, and the
                    // second, chosen by object type, starts placement. Delegates run in
                    // subscription order, so the menu is hidden before the cursor is prepared.
                    ButtonWithIcon btn = windowSection.AddViewButton(placeableObjDraft.Id);

                    btn.OnButtonClicked += OnButtonTriggerClickHandler;
                    // placeableObjDraft is declared inside the loop, so each lambda captures its
                    // own draft and not the last one.
                    switch (placeableObjDraft.PlaceableObjectType)
                    {
                        // A plain building only hides the menu; no cursor is prepared.
                        case PlaceableObjectType.Building:
                            break;
                        case PlaceableObjectType.AdoptBuilding:
                            // DeactivateBuildingButton is passed as the callback, so the
                            // controller can grey out the toggle button and close the menu.
                            btn.OnButtonClicked += _ => _buildingsController.PrepareAdaptCursor(placeableObjDraft,
                                DeactivateBuildingButton);
                            break;
                        case PlaceableObjectType.Tower:
                            btn.OnButtonClicked += _ => _towersController.PrepareTowerCursor(placeableObjDraft,
                                DeactivateBuildingButton);
                            break;
                        case PlaceableObjectType.Wall:
                            btn.OnButtonClicked += _ => _wallsController.PrepareWallCursor(placeableObjDraft, 
                                DeactivateBuildingButton);
                            break;
                        case PlaceableObjectType.Gate:
                            btn.OnButtonClicked += _ => _gatesController.PrepareCursor(placeableObjDraft, 
                                DeactivateBuildingButton);
                            break;
                        case PlaceableObjectType.Farm:
                            btn.OnButtonClicked += _ =>
                                _farmlandsController.CreateFarmlands(DeactivateBuildingButton, placeableObjDraft);
                            break;
                        // An unrecognised type throws, which stops the spawning of every later
                        // button and section.
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }

                // Set the first expanding panel window to be active at start
                if (i == 0)
                    _activeWindowSection = windowSection;
            }
        }

        private void OnButtonTriggerClickHandler(PointerEventData eventData)
        {
            // The event data is ignored; any click on a view button closes the menu.
            HideBuildingMenu();
        }

        private T CreateSectionWindow<T>(string id) where T : BuildingMenuWindow, new()
        {
            // new() means section windows are plain C# objects, not components; the button prefab
            // is assigned before Init receives this canvas and the section id.
            T section = new T();
            section.AssignSectionBtnPrefab(buildingPanelView.ExpandActionBtnPrefab);
            section.Init(this, id);

            return section;
        }

        private ButtonWithIcon SpawnBuildingMenuButton(ButtonWithIcon btnPrefab, string id, Transform parent,
            List<ButtonWithIcon> buttonWithIcons)
        {
            var btn = Instantiate(btnPrefab, parent);

            // A null or empty id gives a bare button: no highlight wiring, icon, list entry, click
            // selection or tooltip.
            if(!string.IsNullOrEmpty(id))
            {
                if (btn.TryGetComponent(out TextHighlighter textHighlighter))
                {
                    btn.OnSelect += textHighlighter.HandleSelect;
                    btn.OnUnselect += textHighlighter.UnHighlight;
                    // Unselecting a button that has a text highlighter also re-applies content
                    // states to the active section's view buttons.
                    btn.OnUnselect += UpdateContent;
                }
                if (btn.TryGetComponent(out IconHighlighter iconHighlighter))
                {
                    btn.OnSelect += iconHighlighter.HandleSelect;
                    btn.OnUnselect += iconHighlighter.UnHighlight;
                }
                
                if (btn.gameObject.TryGetComponent(out ButtonWithIcon buttonWithIcon))
                {
                    // The id is set before LoadIcon because the icon's asset key is built from it.
                    buttonWithIcon.SetId(id);
                    buttonWithIcon.LoadIcon();
                    buttonWithIcons.Add(buttonWithIcon);
                    // Unselect runs before select, so after a click exactly one button with the
                    // clicked id ends up selected.
                    btn.EventTriggerComponent.OnPointerClickAction += pointer => UnselectButtons(buttonWithIcons);
                    btn.EventTriggerComponent.OnPointerClickAction += pointer => SelectBuildMenuBtn(id, buttonWithIcons);
                }

                // Buttons without a TooltipTriggerUI are left as they are.
                InitTooltipTrigger(id, btn);
            }

            return btn;
        }

        private void UnselectButtons(List<ButtonWithIcon> buttonWithIcons)
        {
            foreach (var button in buttonWithIcons)
            {
                button.UnSelect();
            }
        }

        private void InitTooltipTrigger(string id, ButtonWithIcon button)
        {
            button.gameObject.TryGetComponent(out TooltipTriggerUI tooltipTriggerUI);
            if (tooltipTriggerUI != null)
            {
                tooltipTriggerUI.SetId(id);
            }
        }

        /// <summary>
        /// This method and SpawnExpandingSectionBtn are not called by this class; they place
        /// buttons in the main and expanding windows respectively.
        /// </summary>
        internal ButtonWithIcon SpawnMainSectionButton(BuildingMenuWindow windowSection)
        {
            var btn = SpawnBuildingMenuButton(buildingPanelView.ActionBtnPrefab, windowSection.Id, 
                _actionWindow.transform, _mainSectionButtons);
            // This handler is added after the selection handlers, so the section is selected
            // before its view buttons are swapped in.
            btn.EventTriggerComponent.OnPointerClickAction += pointer => ShowExpandingButtons(windowSection);

            return btn;
        }

        public ButtonWithIcon SpawnExpandingSectionBtn(string id, ButtonWithIcon btnPrefab)
        {
            var btn = SpawnBuildingMenuButton(btnPrefab, id,
                _expandingActionWindow.ButtonContainer, _expandingSectionButtons);
            
            TextMeshProUGUI titleName = btn.GetComponentInChildren<TextMeshProUGUI>();
            if (titleName != null)
            {
                // The name comes from a localisation key built from the id; for example, id "farm"
                // reads "Code.buildings_farm_name".
                titleName.text = LEManager.Get($"Code.buildings_{id}_name", false);
            }

            if (btn.TryGetComponent(out TextHighlighter textHighlighter))
            {
                textHighlighter.Init();
                // The highlight colour then follows the button's interactable state as content
                // unlocks.
                btn.OnInteractableStateChanged += textHighlighter.SetActiveColor;
            }
            
            if (btn.TryGetComponent(out IconHighlighter iconHighlighter))
            {
                iconHighlighter.Init();
                btn.OnInteractableStateChanged += iconHighlighter.SetActiveColor;
            }

            // View buttons start hidden; UpdateStateChangedContent shows them only when their
            // section is active.
            btn.gameObject.SetActive(false);

            return btn;
        }

        private void ChangeActionWindowState()
        {
            // Closing through the toggle button also calls Highlight on it, presumably because the
            // pointer is still over it.
            if (_actionWindow.gameObject.activeSelf)
            {
                HideBuildingMenu();
                buildingButton.Highlight();
                return;
            }
            
            // The area-work menu and the citizens panel are closed first, so only one of these
            // panels is open at a time.
            _areaWorkMenu.CloseAreaWorkMenu();
            _citizensPanelCanvas.HidePeoplePanel();

            buildingButton.SetActiveState(true);
            _actionWindow.gameObject.SetActive(true);
            _expandingActionWindow.gameObject.SetActive(true);
            _resizedHeader.SetActive(true);
            
            // Runs after the objects are activated, because it resets alpha to 0 and fades each
            // group to 1 over 0.25 seconds.
            complexWindowAnimator.MakeShowAnim();
            
            UnselectButtons(_mainSectionButtons);
            // Reopening restores the last chosen section, not always the first one.
            SelectBuildMenuBtn(_activeWindowSection.Id, _mainSectionButtons);
            ShowExpandingButtons(_activeWindowSection);
            OnSetEnabled?.Invoke(true);
        }

        private void SelectBuildMenuBtn(string activeSectionIdOnMenuShow, List<ButtonWithIcon> buttons)
        {
            // Only the first button whose id matches is selected, because of the break; no match
            // leaves all of them unselected.
            foreach (var btn in buttons)
            {
                if (btn.Id == activeSectionIdOnMenuShow)
                {
                    btn.Select();
                    break;
                }
            }
        }

        private void ShowExpandingButtons(BuildingMenuWindow activeWindowSection)
        {
            // Stored first, because UpdateContent reads _activeWindowSection to decide which
            // buttons to show.
            _activeWindowSection = activeWindowSection;

            int childCount = _expandingActionWindow.ButtonContainer.childCount;
            // All sections share one container, so every ButtonWithIcon child is hidden before the
            // active section's buttons are shown again.
            for (int i = 0; i < childCount; i++)
            {
                ButtonWithIcon btn = _expandingActionWindow.ButtonContainer.GetChild(i).GetComponent<ButtonWithIcon>();
                if (btn != null)
                {
                    btn.gameObject.SetActive(false);
                }
            }
            
            UpdateContent();
        }

        private void UpdateContent()
        {
            // Replays every stored content state. With no states, the active section's view
            // buttons stay hidden.
            var contentStatesCount = SaveHandler.SaveData.ContentStateController.ContentStatesCount;
            for (int i = 0; i < contentStatesCount; i++)
            {
                ContentState contentState = SaveHandler.SaveData.ContentStateController.GetContentByIndex(i);
                UpdateStateChangedContent(contentState);
            }
        }

        private void UpdateStateChangedContent(ContentState contentState)
        {
            // Every view button of the active section is made visible, but only the one whose id
            // matches has its interactable state set. For example, with states for "farm" and
            // "wall", each button is shown on the first pass, and the farm button's
            // interactability is set on the farm pass.
            foreach (ButtonWithIcon button in _activeWindowSection.ViewButtons)
            {
                button.gameObject.SetActive(true);
                if (button.Id == contentState.Id)
                {
                    button.SetInteractableState(contentState.Unlocked);
                }
            }
        }

        /// <summary>
        /// Passed to the placement controllers as a callback; it swaps the toggle button to the
        /// inactive material and closes the menu.
        /// </summary>
        public void DeactivateBuildingButton()
        {
            buildingButton.SetMaterial(buildingPanelView.InactiveMaterial);
            HideBuildingMenu();
        }
    }
}
