/*
 * Runs the research screen with one ResearchPanel for law and one for technology. Panels are
 * opened from ResearchLawsCanvas buttons or from controller click events, and at most one is
 * tracked in _currentlyDisplayedPanel at a time. Showing research pauses gameplay; closing through
 * PanelClosed unpauses it. Start hides both panels and prebuilds a fixed tree of ResearchView
 * nodes for each, with maxNumberOfChildren children per node down to maxTreeDepth.
 * DisplayResearchTree later fills that tree from a research type's data and hides the nodes it
 * does not use. The last law and technology research whose info was shown is remembered, so
 * reopening a group returns to it.
 */
using Controllers;
using Controllers.Pausing;
using JutsuGamesConfig.Runtime;
using TransmissionSystem.UI;
using UITools;
using UnityEngine;
using UnityEngine.UI;
using Utilities;
using Zenject;

namespace Gameplay.Research.UI
{
    public class ResearchCanvas : HiddenUIObject
    {
        [SerializeField] private ResearchPanel technologyPanel;
        [SerializeField] private ResearchPanel lawsPanel;

        [Inject] private ResearchView.Factory _researchViewFactory;
        [Inject] private TransmissionCanvas _transmissionCanvas;

        private PauseController _pauseController;
        private ResearchConfig _researchConfig;
        private ResearchLawsCanvas _researchLawsCanvas;
        private ResearchController _researchController;
        /// <summary>
        /// Static, so it is shared by every instance. It becomes true whenever a panel is made
        /// current, and false in CloseCurrentPanel and PanelClosed.
        /// </summary>
        public static bool IsVisible { get; private set; }

        /// <summary>
        /// Null when no panel is open. ShowResearch compares it with each panel field to decide
        /// whether OpenPanel is needed.
        /// </summary>
        private ResearchPanel _currentlyDisplayedPanel;

        /// <summary>
        /// ResearchID.none means nothing has been shown yet for that group, so
        /// ChangePanelVisibility falls back to the group's default.
        /// </summary>
        private ResearchID _lastDisplayedLaw;
        private ResearchID _lastDisplayedTechnology;

        /// <summary>
        /// Subscribes to canvas and controller events, including the static OnSciMaterialsUpdated.
        /// OnDestroy removes the same set.
        /// </summary>
        [Inject]
        public void Construct(ResearchLawsCanvas researchLawsCanvas,
            ResearchController researchController,
            PauseController pauseController)
        {
            _researchLawsCanvas = researchLawsCanvas;
            _researchLawsCanvas.OnResearchClicked += ChangePanelVisibility;
            _researchController = researchController;
            
            _researchController.OnResearchUpdated += UpdateResearchProgressBar;
            ResearchController.OnSciMaterialsUpdated += UpdateScientificMaterialsCounter;
            _researchController.OnResearchTypeClicked += ShowResearchType;
            _researchController.OnResearchClicked += DisplayResearchInfo;
            _researchController.OnResearchCanceled += OnResearchCanceled;
            _researchController.OnResearchStarted += OnResearchStarted;
            _researchController.OnResearchCompleted += OnResearchCompleted;
            
            _lastDisplayedLaw = ResearchID.none;
            _lastDisplayedTechnology = ResearchID.none;
            
            _pauseController = pauseController;
        }

        /// <summary>
        /// Both panels start hidden with none current. InitializeResearchPanels reads the injected
        /// controller's research types to fill them.
        /// </summary>
        private void Start()
        {
            lawsPanel.gameObject.SetActive(false);
            technologyPanel.gameObject.SetActive(false);

            technologyPanel.OnPanelClose += PanelClosed;
            lawsPanel.OnPanelClose += PanelClosed;

            _currentlyDisplayedPanel = null;
            IsVisible = false;
            
            InitializeResearchPanels();
        }

        private void OnDestroy()
        {
            technologyPanel.OnPanelClose -= PanelClosed;
            lawsPanel.OnPanelClose -= PanelClosed;

            _researchLawsCanvas.OnResearchClicked -= ChangePanelVisibility;

            _researchController.OnResearchUpdated -= UpdateResearchProgressBar;
            ResearchController.OnSciMaterialsUpdated -= UpdateScientificMaterialsCounter;
            _researchController.OnResearchTypeClicked -= ShowResearchType;
            _researchController.OnResearchClicked -= DisplayResearchInfo;
            _researchController.OnResearchCanceled -= OnResearchCanceled;
            _researchController.OnResearchStarted -= OnResearchStarted;
            _researchController.OnResearchCompleted -= OnResearchCompleted;
        }

        /// <summary>
        /// Marks the group's button as pressed before opening the panel on the given research.
        /// </summary>
        public void DisplayResearch(ResearchID researchToDisplay)
        {
            var researchGroup = _researchController.GetResearchGroup(researchToDisplay);
            _researchLawsCanvas.SetResearchButtonState(researchGroup, true);
            ShowResearch(researchToDisplay);
        }

        /// <summary>
        /// Does nothing when no panel is open. Unlike PanelClosed, this path does not unpause
        /// gameplay.
        /// </summary>
        public void CloseCurrentPanel()
        {
            if (_currentlyDisplayedPanel == null)
            {
                return;
            }

            _currentlyDisplayedPanel.ClosePanel();
            _researchLawsCanvas.SetResearchButtonState(_currentlyDisplayedPanel.GetResearchGroup(), false);
            _currentlyDisplayedPanel = null;
            IsVisible = false;
        }

        /// <summary>
        /// A completed research is handled like a cancelled one, which clears its "being
        /// researched" mark.
        /// </summary>
        private void OnResearchCompleted(Research completedResearch) =>
            OnResearchCanceled(completedResearch.Group, completedResearch.GetID());

        /// <summary>
        /// Any group other than law is treated as technology.
        /// </summary>
        private void OnResearchCanceled(ResearchGroup group, ResearchID researchId)
        {
            if (group == ResearchGroup.law)
            {
                lawsPanel.MarkaResearchTypeViewBeingResearched(_researchController.SearchForResearchType(researchId),
                    false);
            }
            else
            {
                technologyPanel.MarkaResearchTypeViewBeingResearched(
                    _researchController.SearchForResearchType(researchId), false);
            }
        }

        /// <summary>
        /// Marks the research type that holds researchId as being researched in the matching panel;
        /// non-law groups go to the technology panel.
        /// </summary>
        private void OnResearchStarted(ResearchGroup group, ResearchID researchId, float amount)
        {
            if (group == ResearchGroup.law)
            {
                lawsPanel.MarkaResearchTypeViewBeingResearched(_researchController.SearchForResearchType(researchId),
                    true);
            }
            else
            {
                technologyPanel.MarkaResearchTypeViewBeingResearched(
                    _researchController.SearchForResearchType(researchId), true);
            }
        }

        /// <summary>
        /// Pauses gameplay and hides the transmission panel on every call, even when the panel is
        /// already open.
        /// </summary>
        private void ShowResearch(ResearchID researchToDisplay)
        {
            PauseGameplay();
            _transmissionCanvas.HidePanelIfActive();

            var researchGroup = _researchController.GetResearchGroup(researchToDisplay);
            var researchTypeId = _researchController.GetResearchType(researchToDisplay);

            if (researchGroup == ResearchGroup.law)
            {
                // OpenPanel is called only when this panel is not already displayed. When the other
                // group's panel is open, it is closed first.
                if (_currentlyDisplayedPanel != lawsPanel)
                {
                    CloseOtherPanel(lawsPanel);
                    lawsPanel.OpenPanel();
                }

                lawsPanel.UnhighlightResearchTypes();
                _currentlyDisplayedPanel = lawsPanel;
                IsVisible = true;
            }
            else if (researchGroup == ResearchGroup.technology)
            {
                if (_currentlyDisplayedPanel != technologyPanel)
                {
                    CloseOtherPanel(technologyPanel);
                    technologyPanel.OpenPanel();
                }

                technologyPanel.UnhighlightResearchTypes();
                _currentlyDisplayedPanel = technologyPanel;
                IsVisible = true;
            }

            // With no research type found, the panel still opens but its tree and info are not
            // refreshed.
            if (researchTypeId != ResearchTypeID.none)
            {
                HighlightResearchType(researchGroup, researchTypeId);
                DisplayResearchTree(researchGroup, researchTypeId);
                DisplayResearchInfo(researchGroup, researchToDisplay);
            }
        }

        /// <summary>
        /// Closes the current panel and releases its button only when it belongs to the other
        /// group; reopening the same panel closes nothing.
        /// </summary>
        private void CloseOtherPanel(ResearchPanel panelToOpen)
        {
            if (_currentlyDisplayedPanel != null && _currentlyDisplayedPanel != panelToOpen)
            {
                _currentlyDisplayedPanel.ClosePanel();
                _researchLawsCanvas.SetResearchButtonState(_currentlyDisplayedPanel.GetResearchGroup(), false);
            }
        }

        /// <summary>
        /// Because _currentlyDisplayedPanel is set first, the ShowResearch call below skips
        /// CloseOtherPanel and OpenPanel when the root research is in the same group. It then
        /// pauses, unhighlights and highlights again, and shows the root's info.
        /// </summary>
        private void ShowResearchType(ResearchGroup researchGroup, ResearchTypeID researchTypeId)
        {
            if (researchGroup == ResearchGroup.law)
            {
                _currentlyDisplayedPanel = lawsPanel;
                IsVisible = true;
            }
            else if (researchGroup == ResearchGroup.technology)
            {
                _currentlyDisplayedPanel = technologyPanel;
                IsVisible = true;
            }

            HighlightResearchType(researchGroup, researchTypeId);
            DisplayResearchTree(researchGroup, researchTypeId);

            var researchType = _researchController.GetResearchType(researchTypeId);
            var rootResearch = researchType.GetRootResearchData().Research;
            
            ShowResearch(rootResearch);
        }

        /// <summary>
        /// Acts as a toggle: pressing the open group's button closes it. Otherwise the order is the
        /// group's active research, then the last one displayed, then the controller's default.
        /// </summary>
        private void ChangePanelVisibility(ResearchGroup group)
        {
            if (_currentlyDisplayedPanel != null && group == _currentlyDisplayedPanel.GetResearchGroup())
            {
                PanelClosed(group);
                return;
            }

            var activeResearch = _researchController.GetCurrentResearchData(group);
            if (activeResearch != null)
            {
                ShowResearch(activeResearch.Research);
            }
            else if (group == ResearchGroup.law && _lastDisplayedLaw != ResearchID.none)
            {
                ShowResearch(_lastDisplayedLaw);
            }
            else if (group == ResearchGroup.technology && _lastDisplayedTechnology != ResearchID.none)
            {
                ShowResearch(_lastDisplayedTechnology);
            }
            else
            {
                var defaultResearchType = _researchController.GetDefaultResearchType(group);
                ShowResearch(defaultResearchType);
            }
        }

        /// <summary>
        /// The same amount goes to both the laws canvas counter and the technology panel.
        /// </summary>
        private void UpdateScientificMaterialsCounter(float amount)
        {
            _researchLawsCanvas.UpdateScientificMaterialsCounter(amount);
            technologyPanel.UpdateScientificMaterials(amount);
        }

        /// <summary>
        /// Each research type gets a view in its group's panel; anything not in the law group goes
        /// to technology.
        /// </summary>
        private void InitializeResearchPanels()
        {
            _researchConfig = Configs.GetConfig<ResearchConfig>();

            InitializeResearchPanel(lawsPanel, _researchConfig.lawsIcon,
                _researchConfig.GetLawsName(), ResearchGroup.law);

            InitializeResearchPanel(technologyPanel, _researchConfig.technologyIcon,
                _researchConfig.GetTechnologyName(), ResearchGroup.technology);

            foreach (var researchType in _researchController.ResearchTypes)
            {
                if (researchType.GetGroup() == ResearchGroup.law)
                {
                    lawsPanel.CreateResearchTypeView(researchType);
                }
                else
                {
                    technologyPanel.CreateResearchTypeView(researchType);
                }
            }
        }

        /// <summary>
        /// Any group other than law returns the technology panel's root view.
        /// </summary>
        private ResearchView GetRootResearchView(ResearchGroup group)
        {
            if (group == ResearchGroup.law)
            {
                return lawsPanel.GetRootResearchView();
            }
            else
            {
                return technologyPanel.GetRootResearchView();
            }
        }

        private void HighlightResearchType(ResearchGroup group, ResearchTypeID researchTypeId)
        {
            if (group == ResearchGroup.law)
            {
                lawsPanel.HighlightResearchType(researchTypeId);
            }
            else if (group == ResearchGroup.technology)
            {
                technologyPanel.HighlightResearchType(researchTypeId);
            }
        }

        /// <summary>
        /// HideAll runs first so nodes left from a previously shown, larger tree do not stay
        /// visible. Only the nodes reached from the root are reactivated before the tree refreshes.
        /// </summary>
        private void DisplayResearchTree(ResearchGroup researchGroup, ResearchTypeID researchTypeId)
        {
            var researchType = _researchController.GetResearchType(researchTypeId);
            var researchView = GetRootResearchView(researchGroup);

            researchView.HideAll();

            DisplayResearchTreeNode(researchView, researchType.GetRootResearchData(), Color.white);
            researchView.RefreshTree();
        }

        /// <summary>
        /// The line color for a node's children depends on that node's state. For example, children
        /// of a completed research get completedColor, and children of any other research get
        /// treeLineColor. The root itself gets white.
        /// </summary>
        private void DisplayResearchTreeNode(ResearchView researchView, ResearchData researchData, Color lineColor)
        {
            researchView.PrepareLine(lineColor);

            var research = _researchController.GetResearch(researchData.Research);
            researchView.AssignResearch(research);
            researchView.gameObject.SetActive(true);

            for (var i = 0; i < researchData.ChildrenResearches.Count; i++)
            {
                // Each prebuilt node has exactly maxNumberOfChildren child views, so an index at
                // or past that count has no matching slot; that case is logged.
                if (i >= _researchConfig.maxNumberOfChildren)
                {
                    Debug.LogError($"Too many children research defined for research: {researchData.GetName()}");
                }

                DisplayResearchTreeNode(researchView.GetChildResearchViewAt(i), researchData.ChildrenResearches[i],
                    research.ResearchState == ResearchStates.completed ? _researchConfig.completedColor : _researchConfig.treeLineColor);
            }
        }

        /// <summary>
        /// Records the id per group, which ChangePanelVisibility uses to reopen the panel on the
        /// same research.
        /// </summary>
        private void DisplayResearchInfo(ResearchGroup group, ResearchID researchId)
        {
            var research = _researchController.GetResearch(researchId);

            if (group == ResearchGroup.law)
            {
                lawsPanel.SetResearchInfoVisibility(true);
                lawsPanel.DisplayResearchInfo(research);
                _lastDisplayedLaw = researchId;
            }
            else if (group == ResearchGroup.technology)
            {
                technologyPanel.SetResearchInfoVisibility(true);
                technologyPanel.DisplayResearchInfo(research);
                _lastDisplayedTechnology = researchId;
            }
        }

        /// <summary>
        /// Only the group and amount are passed on to the laws canvas progress bar.
        /// </summary>
        private void UpdateResearchProgressBar(ResearchGroup group, ResearchID researchId, float amount)
        {
            _researchLawsCanvas.UpdateResearchProgressBar(group, amount);
        }

        /// <summary>
        /// The root view spans the full tree width and has no parent view; its descendants are
        /// built from depth 1.
        /// </summary>
        private void InitializeResearchPanel(ResearchPanel newPanel, Sprite panelIcon, string panelName,
            ResearchGroup group)
        {
            var researchView = _researchViewFactory.Create();
            researchView.transform.SetParent(newPanel.GetTreeRoot(), false);
            researchView.transform.position = newPanel.GetTreeRoot().position;
            researchView.Initialize(newPanel.GetTreeWidth(), null);
            newPanel.Initialize(panelIcon, panelName, researchView, group);

            CreateResearchViewChildren(researchView, newPanel.GetTreeWidth(), 1);
        }

        /// <summary>
        /// Builds depths 1 to maxTreeDepth and stops once depth exceeds it. Example: width 900 with
        /// 3 children gives 300 per node at depth 1 and 100 at depth 2; with maxTreeDepth 2 that
        /// makes 3 + 9 = 12 views below the root. The full panelWidth is passed down unchanged and
        /// divided again at each level.
        /// </summary>
        private void CreateResearchViewChildren(ResearchView parentResearchView, float panelWidth, int depth)
        {
            if (depth > _researchConfig.maxTreeDepth)
            {
                return;
            }

            var width = panelWidth / Mathf.Pow(_researchConfig.maxNumberOfChildren, depth);

            for (var i = 0; i < _researchConfig.maxNumberOfChildren; i++)
            {
                var childResearchView = _researchViewFactory.Create();
                childResearchView.transform.SetParent(parentResearchView.GetChildrenParentTransform(), false);
                childResearchView.Initialize(width, parentResearchView.transform);
                parentResearchView.AddChildResearchView(childResearchView);
                CreateResearchViewChildren(childResearchView, panelWidth, depth + 1);
            }
        }

        /// <summary>
        /// Reached from each panel's OnPanelClose and from toggling a button. It releases the
        /// button, closes the panel, unpauses gameplay and clears the current panel.
        /// </summary>
        private void PanelClosed(ResearchGroup group)
        {
            _researchLawsCanvas.SetResearchButtonState(group, false);

            if (group == ResearchGroup.law)
            {
                lawsPanel.ClosePanel();
            }
            else if (group == ResearchGroup.technology)
            {
                technologyPanel.ClosePanel();
            }

            UnpauseGameplay();
            _currentlyDisplayedPanel = null;
            IsVisible = false;
        }

        #region GamePause

        /// <summary>
        /// Both methods forward directly to the injected PauseController.
        /// </summary>
        private void PauseGameplay()
        {
            _pauseController.PauseGameplay();
        }

        private void UnpauseGameplay()
        {
            _pauseController.UnpauseGameplay();
        }

        #endregion
    }
}
