/*
 * Drives the in-game escape menu. Awake wires each menu button to an action. ShowPanel shows the
 * menu and blocks camera mouse, keyboard, rotation and zoom input under the Pause reason. Hide
 * undoes both and can hand control back to gameplay through the EscMenuSwitcher set by
 * SetSwitcher. Settings, save, load and the two report windows open as child panels that call
 * OnChildPanelClose when closed, and _activeMenuPanel and IsChildPanelOpen track the current one.
 * The report windows first hide the menu and the decision popup around their ShowCoroutine, then
 * restore them. Exit actions go through a confirm/cancel decision popup.
 */
using System.Collections;
using Cameras;
using Controllers;
using Core.Configs;
using DecisionPopup;
using Language;
using UI.EscapeWindow;
using UI.EscMenu;
using UI.MainMenu.SendFeedback;
using UnityEngine;
using Zenject;
using ZenjectExtensions.Installers;

namespace UI
{
    public class EscMenuCanvas : BaseMenu
    {
        [Header("BUTTONS")]
        [SerializeField] private MenuButton continueBtn;
        [SerializeField] private MenuButton bugReportBtn;
        [SerializeField] private MenuButton mapIssuesReportBtn;
        [SerializeField] private MenuButton saveGameBtn;
        [SerializeField] private MenuButton loadGameBtn;
        [SerializeField] private MenuButton settingsBtn;
        [SerializeField] private MenuButton exitToMenuBtn;
        [SerializeField] private MenuButton exitBtn;

        [Header("WINDOWS")]
        [SerializeField] private SettingsWindow _settingsWindow;
        [SerializeField] private LoadWindow _loadWindow;
        [SerializeField] private SaveWindow _saveWindow;

        [Header("OTHER")]
        [SerializeField] private GameObject panelToShow;
        [SerializeField] private RectTransform panelsParent;
        [SerializeField] private RectTransform menuPanel;
        [SerializeField] private SendFeedbackElement sendFeedbackElement;
        [SerializeField] private GameObject inputBlocker;
        
        /// <summary>
        /// Assigned through SetSwitcher, not by injection. The snapshot and Continue paths
        /// dereference it, so it has to be set before they run.
        /// </summary>
        private EscMenuSwitcher _escMenuSwitcher;
        

        private GameCamera _gameCamera;
        private BugReportWindow _bugReportWindow;
        private MapIssueReportWindow _mapIssueReportWindow;

        private DecisionPopupController _decisionPopupController;

        /// <summary>
        /// Built once in Construct. The confirm setting quits the application; the deny setting
        /// carries no callback and is shared by both exit popups.
        /// </summary>
        private PopupButtonSettings _confirmButtonSettings;
        private PopupButtonSettings _denyButtonSettings;
        
        private const string ExitPopupKey = "Code.popup.exitGame";

        /// <summary>
        /// The child panel last opened. It is handed to OnPanelHide by Hide and HideChildPanel, and
        /// OnChildPanelClose resets it to null.
        /// </summary>
        private MenuPanel _activeMenuPanel;
        
        /// <summary>
        /// A single reusable yield instruction, so callers waiting for the end of a frame need not
        /// allocate one each time.
        /// </summary>
        public readonly WaitForEndOfFrame WaitForEndOfFrame = new WaitForEndOfFrame();

        public bool IsOpen => panelToShow.activeSelf;
        public bool IsChildPanelOpen { get; private set; }

        public void Awake()
        {
            continueBtn.AddClickListener(pointer => Continue());
            bugReportBtn.AddClickListener(pointer => ShowBugReporter());
            mapIssuesReportBtn.AddClickListener(pointer => ShowMapIssuesReport());
            saveGameBtn.AddClickListener(pointer => SaveGame());
            loadGameBtn.AddClickListener(pointer => LoadGame());
            settingsBtn.AddClickListener(pointer => ShowSettings());
            exitToMenuBtn.AddClickListener(pointer => ShowExitToMenuPopup());
            exitBtn.AddClickListener(pointer => ShowExitPopup());

            IsChildPanelOpen = false;
            // The active camera is captured once here; every later block and unblock call goes to
            // this instance.
            _gameCamera = GameCamera.Active;
        }
        
        /// <summary>
        /// Zenject method injection supplies the report windows and popup controller and hands the
        /// websites config to the feedback element.
        /// </summary>
        [Inject]
        public void Construct(BugReportWindow bugReportWindow, 
            CompanyWebsitesConfig companyWebsitesConfig,
            DecisionPopupController decisionPopupController,
            MapIssueReportWindow mapIssueReportWindow)
        {
            _bugReportWindow = bugReportWindow;
            _mapIssueReportWindow = mapIssueReportWindow;

            _decisionPopupController = decisionPopupController;
            sendFeedbackElement.SetCompanyWebsiteConfig(companyWebsitesConfig);
            _confirmButtonSettings = new PopupButtonSettings("Code.popup_confirm", QuitGame);
            _denyButtonSettings = new PopupButtonSettings("Code.popup_cancel", null);
        }

        public void SetSwitcher(EscMenuSwitcher escMenuSwitcher)
        {
            _escMenuSwitcher = escMenuSwitcher;
        }

        public void ShowPanel()
        {
            continueBtn.gameObject.SetActive(true);
            saveGameBtn.gameObject.SetActive(true);
            
            bugReportBtn.gameObject.SetActive(true);
            
            mapIssuesReportBtn.gameObject.SetActive(true);
            
            exitToMenuBtn.gameObject.SetActive(true);
            
            panelToShow.SetActive(true);

            // Each of these four blocks is lifted by the matching unblock in Hide, using the same
            // Pause reason.
            _gameCamera.BlockCameraInputMovementMouse(GameCameraInput.BlockReason.Pause);
            _gameCamera.BlockCameraInputMovementKeyboard(GameCameraInput.BlockReason.Pause);
            _gameCamera.BlockCameraInputRotateKeyboard(GameCameraInput.BlockReason.Pause);
            _gameCamera.BlockCameraZoomMovement(GameCameraInput.BlockReason.Pause);
            
            OnShow();
        }

        /// <summary>
        /// Used as the close callback given to every child panel. It shows the feedback element
        /// again after ShowSettings hides it, and it passes null, not the closing panel, to
        /// OnPanelHide.
        /// </summary>
        public void OnChildPanelClose()
        {
            OnPanelHide(null);
            IsChildPanelOpen = false;
            sendFeedbackElement.gameObject.SetActive(true);

            _activeMenuPanel = null;
        }

        private void Start()
        {
            panelToShow.SetActive(false);
        }

        /// <summary>
        /// Reparents the panel under panelsParent and keeps its local layout values. When
        /// shouldChangePosition is true it also shifts the panel by the menu panel's width: a menu
        /// 400 units wide puts the child at anchored position (400, 0).
        /// </summary>
        private void SetChildPanel(Transform childPanelTransform, bool shouldChangePosition = true)
        {
            if (shouldChangePosition)
            {
                childPanelTransform.SetParent(panelsParent, false);
                
                RectTransform childPanelRect = childPanelTransform.GetComponent<RectTransform>();
                childPanelRect.anchoredPosition = new Vector2(menuPanel.sizeDelta.x, 0f);
            }
            else
            {
                childPanelTransform.SetParent(panelsParent, false);
            }
        }

        private void ShowBugReporter()
        {
            StartCoroutine(ShowBugReportCoroutine());
        }
        
        /// <summary>
        /// StartCoroutine runs the coroutine up to its first yield before returning. This
        /// assignment is therefore in place by the time the coroutine resumes and passes
        /// _activeMenuPanel to ShowChildPanel.
        /// </summary>
        private void ShowMapIssuesReport()
        {
            StartCoroutine(ShowMapIssueReportCoroutine());

            _activeMenuPanel = _mapIssueReportWindow;
        }

        private void ShowSettings()
        {
            // Hidden while settings are open; OnChildPanelClose shows it again.
            sendFeedbackElement.gameObject.SetActive(false);
            ShowChildPanel(_settingsWindow);
        }
        
        private void SaveGame()
        {
            _saveWindow.Show();
            ShowChildPanel(_saveWindow);
        }
        
        private void LoadGame()
        {
            _loadWindow.Show();
            ShowChildPanel(_loadWindow);
        }

        /// <summary>
        /// Shared by all child panels. OnPanelShow gets the panel, the panel receives
        /// OnChildPanelClose as its close callback, and it becomes the active panel.
        /// </summary>
        private void ShowChildPanel(MenuPanel childPanel)
        {
            OnPanelShow(childPanel);
            childPanel.ShowPanel(OnChildPanelClose);
            IsChildPanelOpen = true;

            _activeMenuPanel = childPanel;
        }
        
        private IEnumerator ShowBugReportCoroutine()
        {
            // The menu and popup stay hidden while the window's ShowCoroutine runs, and are
            // restored only after it finishes.
            HidePanelForSnapshot();
            yield return _bugReportWindow.ShowCoroutine(OnChildPanelClose);
            ShowPanelsAfterSnapshot();

            _activeMenuPanel = _bugReportWindow;
            
            ShowChildPanel(_activeMenuPanel);
        }

        private IEnumerator ShowMapIssueReportCoroutine()
        {
            HidePanelForSnapshot();
            yield return _mapIssueReportWindow.ShowCoroutine(OnChildPanelClose);
            ShowPanelsAfterSnapshot();

            ShowChildPanel(_activeMenuPanel);
        }

        private void ShowExitToMenuPopup()
        {
            exitToMenuBtn.ForceUnhighlight(); // to make appearance of element better when it is shown before ESC window

            // Unlike the quit popup, the confirm settings here are rebuilt on each call and bound
            // to ExitToMainMenu.
            PopupButtonSettings confirmButtonSettings = new PopupButtonSettings("Code.popup_confirm",
                ExitToMainMenu);
            _decisionPopupController.Show(LEManager.Get(ExitPopupKey), confirmButtonSettings, _denyButtonSettings,
                nameof(ExitToMainMenu));
        }

        private void ExitToMainMenu()
        {
            LogPrinter.PrintLog("Exit to the main menu");
            ScenesManager.GoToMenu(true);
        }

        private void ShowExitPopup()
        {
            exitBtn.ForceUnhighlight(); // to make appearance of element better when it is shown before ESC window
            _decisionPopupController.Show(LEManager.Get(ExitPopupKey), _confirmButtonSettings,
                _denyButtonSettings, "ExitGame");
        }

        public void QuitGame()
        {
            ApplicationUtility.QuitGame();
        }

        private void Continue()
        {
            Hide(true);
        }

        /// <summary>
        /// Hides the menu root and the decision popup and lets the switcher prepare;
        /// ShowPanelsAfterSnapshot reverses these steps.
        /// </summary>
        public void HidePanelForSnapshot()
        {
            panelToShow.SetActive(false);
            
            _decisionPopupController.SetPopupVisibility(false);
            _escMenuSwitcher.PrepareToSnapshot();
        }

        public void ShowPanelsAfterSnapshot()
        {
            _decisionPopupController.SetPopupVisibility(true);
           
            panelToShow.SetActive(true);
            _escMenuSwitcher.HandleAfterSnapshot();
            // Only the zoom block under the Pause reason is applied again here.
            _gameCamera.BlockCameraZoomMovement(GameCameraInput.BlockReason.Pause);
        }
        
        /// <summary>
        /// Continue passes true, so control returns to gameplay through the switcher; with the
        /// default false the switcher is not called. The four Pause blocks are lifted in every
        /// case.
        /// </summary>
        public void Hide(bool shouldSwitchToGameplay = false)
        {
            OnPanelHide(_activeMenuPanel);
            OnHide();
            
            if (panelToShow.activeSelf)
            {
                panelToShow.SetActive(false);
            }

            if (shouldSwitchToGameplay)
            {
                _escMenuSwitcher.SwitchToGameplay();
            }
            
            _gameCamera.UnblockCameraInputMovementMouse(GameCameraInput.BlockReason.Pause);
            _gameCamera.UnblockCameraInputMovementKeyboard(GameCameraInput.BlockReason.Pause);
            _gameCamera.UnblockCameraInputRotateKeyboard(GameCameraInput.BlockReason.Pause);
            _gameCamera.UnblockCameraZoomMovement(GameCameraInput.BlockReason.Pause);
        }

        /// <summary>
        /// Passes the active panel to OnPanelHide, then hides the bug report window and clears
        /// IsChildPanelOpen. _activeMenuPanel is not reset here.
        /// </summary>
        public void HideChildPanel()
        {
            OnPanelHide(_activeMenuPanel);
            _bugReportWindow.Hide();
            
            IsChildPanelOpen = false;
        }

        public void SetInputBlockerState(bool state)
        {
            inputBlocker.SetActive(state);
        }
    }
}
