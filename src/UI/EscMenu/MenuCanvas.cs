/*
 * Drives the main menu. Awake wires each MenuButton to an action, and Construct stores the
 * injected services and prepares the exit popup buttons. Child windows open through
 * ShowChildPanel, which raises MenuPanelShown and gives each window OnChildPanelClose as its close
 * callback. _isChildPanelOpen records whether a child is up, so ChangeWindowState and HidePanel
 * can close all of them at once. Continue loads the last played map, new game leaves the menu, and
 * exit asks for confirmation first.
 */
using System.Collections;
using Core.Configs;
using DecisionPopup;
using Earth;
using Gameplay.Units;
using UI.EscapeWindow;
using UI.MainMenu.SendFeedback;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace UI.EscMenu
{
    public class MenuCanvas : BaseMenu
    {
        private const string ExitPopupKey = "Code.popup.exitGame";
        
        [SerializeField] private MenuButton continueGameBtn;
        [SerializeField] private MenuButton newGameBtn;
        [SerializeField] private MenuButton bugReportBtn;
        [SerializeField] private MenuButton loadGameBtn;
        [SerializeField] private MenuButton settingsBtn;
        [SerializeField] private MenuButton extrasBtn;
        [SerializeField] private MenuButton exitBtn;
        [SerializeField] private MenuButton creditsBtn;
        [SerializeField] private GameObject panelToShow;
        [SerializeField] private GameObject announcementObj;
        [SerializeField] private RectTransform panelsParent;
        [SerializeField] private RectTransform menuPanel;
        [SerializeField] private SendFeedbackElement sendFeedbackElement;
        [SerializeField] private GameObject menuBackground;

        private EarthManager _earthManager;
        private BugReportWindow _bugReportWindow;
        [SerializeField] private SettingsWindow _settingsWindow;
        [SerializeField] private ExtrasWindow _extrasWindow;
        [SerializeField] private LoadWindow _loadWindow;
        [SerializeField] private CreditsWindow _creditsWindow;

        private DecisionPopupController _decisionPopupController;
        private PopupButtonSettings _confirmButtonSettings;
        private PopupButtonSettings _denyButtonSettings;
        
        private bool _isChildPanelOpen;
        
        private MenuMusicComponent _menuMusicComponent;

        public void Awake()
        {
            // Each lambda ignores the pointer data and just runs the matching menu action.
            continueGameBtn.AddClickListener(pointer => ContinueGame());
            newGameBtn.AddClickListener(pointer => ShowCitySearch());
            bugReportBtn.AddClickListener(pointer => ShowBugReporter());
            loadGameBtn.AddClickListener(pointer => LoadGame());
            settingsBtn.AddClickListener(pointer => ShowSettings());
            extrasBtn.AddClickListener(pointer => ShowExtras());
            exitBtn.AddClickListener(pointer => ShowExitPopup());
            creditsBtn.AddClickListener(pointer => ShowCredits());

            _isChildPanelOpen = false;
            announcementObj.SetActive(false);
            // This uses the music component set in Construct, so injection must have happened
            // before Awake.
            _menuMusicComponent.PlayMenuMusic();
        }

        [Inject]
        public void Construct(EarthManager earthManager, 
                              BugReportWindow bugReportWindow,
                              CompanyWebsitesConfig companyWebsitesConfig,
                              GameInput.KeyboardControllersManager keyboardControllersManager,
                              DecisionPopupController decisionPopupController,
                              MenuMusicComponent menuMusicComponent
            )
        {
            _earthManager = earthManager;
            _bugReportWindow = bugReportWindow;
            _decisionPopupController = decisionPopupController;
            _menuMusicComponent = menuMusicComponent;

            sendFeedbackElement.SetCompanyWebsiteConfig(companyWebsitesConfig);

            //Подстраховка на случай долгой загрузки языков
            if (Language.LEManager.Instance._currentLaungage.Load)
                PrepareExitButtons();
            // Stays subscribed until OnDestroy. If no language had loaded yet and no change event
            // has fired, the popup button settings remain null.
            Language.LEManager.OnLanguageChanged += PrepareExitButtons;
        }

        private void OnDestroy()
        {
            Language.LEManager.OnLanguageChanged -= PrepareExitButtons;
        }

        /// <summary>
        /// Opening the menu hides the bug report button and shows the credits button.
        /// </summary>
        public void ShowPanel()
        {
            bugReportBtn.gameObject.SetActive(false);
            creditsBtn.gameObject.SetActive(true);
            panelToShow.SetActive(true);
            menuBackground.SetActive(true);
        }

        /// <summary>
        /// With a child window open, this deactivates every child window directly, without raising
        /// panel events or re-showing the feedback element. Otherwise it toggles the bug report
        /// button's visibility.
        /// </summary>
        public void ChangeWindowState()
        {
            if (_isChildPanelOpen)
            {
                _settingsWindow.gameObject.SetActive(false);
                _extrasWindow.gameObject.SetActive(false);
                _bugReportWindow.Hide();
                _loadWindow.gameObject.SetActive(false);
                _creditsWindow.gameObject.SetActive(false);
                _isChildPanelOpen = false;
            }
            else
            {
                bugReportBtn.gameObject.SetActive(!bugReportBtn.gameObject.activeSelf);
            }
        }

        /// <summary>
        /// The close callback for child windows. Raising MenuPanelHidden with null makes
        /// MenuPanelsHandler skip hiding a panel and only restore the last clicked button. It also
        /// re-shows the feedback element that settings and extras hide.
        /// </summary>
        public void OnChildPanelClose()
        {
            OnPanelHide(null);
            _isChildPanelOpen = false;
            sendFeedbackElement.gameObject.SetActive(true);
        }

        private void Start()
        {
            ShowPanel();
        }

        private void PrepareExitButtons()
        {
            _confirmButtonSettings = new PopupButtonSettings("Code.popup_confirm", QuitGame);
            _denyButtonSettings = new PopupButtonSettings("Code.popup_cancel", null);
        }

        /// <summary>
        /// Reparents a child panel under panelsParent, keeping its local layout. With
        /// shouldChangePosition it is also placed just right of the menu panel: a menu 400 units
        /// wide puts the child at x = 400.
        /// </summary>
        private void SetChildPanel(Transform childPanelTransform, bool shouldChangePosition = true)
        {
            if (shouldChangePosition)
            {
                childPanelTransform.SetParent(panelsParent, false);
                childPanelTransform.GetComponent<RectTransform>().anchoredPosition = new Vector2(menuPanel.sizeDelta.x, 0);
            }
            else
            {
                childPanelTransform.SetParent(panelsParent, false);
            }
        }

        /// <summary>
        /// Ignored while a child is open. The flag is only set after the bug report window's show
        /// coroutine completes.
        /// </summary>
        private void ShowBugReporter()
        {
            if (_isChildPanelOpen == true)
            {
                return;
            }

            StartCoroutine(ShowBugReportCoroutine());
        }

        private void ShowSettings()
        {
            sendFeedbackElement.gameObject.SetActive(false);
            ShowChildPanel(_settingsWindow);
        }

        private void ShowExtras()
        {
            sendFeedbackElement.gameObject.SetActive(false);
            ShowChildPanel(_extrasWindow);
        }

        private void ContinueGame()
        {
            // Uses the last played map directory and its save info, so the load window's own
            // selection plays no part.
            string path = SaveHandler.GetLastPlayedMapDirectory();
            _loadWindow.LoadPath(path, SaveHandler.LoadSaveInfoByDirPath(path));
        }

        private void ShowCredits()
        {
            ShowChildPanel(_creditsWindow);
        }

        private void ShowExitPopup()
        {
            // Clears the button's clicked state first, so it can highlight normally again after
            // the popup.
            exitBtn.ForceUnhighlight();
            _decisionPopupController.Show(Language.LEManager.Get(ExitPopupKey), _confirmButtonSettings, _denyButtonSettings, "ExitGame");
        }

        private void LoadGame()
        {
            // When loading is disabled, the button is reset instead of staying stuck in its
            // clicked state.
            if (!LoadingHandlerComponent.LoadingEnabled)
            {
                loadGameBtn.ForceUnhighlight();
                return;
            }
            ShowChildPanel(_loadWindow);
            _loadWindow.Show();
        }

        private void ShowChildPanel(MenuPanel childPanel)
        {
            // Raising MenuPanelShown first lets MenuPanelsHandler hide any other open panel before
            // this one appears.
            OnPanelShow(childPanel);

            childPanel.ShowPanel(OnChildPanelClose);
            _isChildPanelOpen = true;
        }

        private IEnumerator ShowBugReportCoroutine()
        {
            yield return _bugReportWindow.ShowCoroutine(OnChildPanelClose);
            _isChildPanelOpen = true;
        }

        public void ShowCitySearch()
        {
            // Raises the free-game flag and leaves the menu, closing any child window along the
            // way.
            FreeGamePanel.Activated = true;
            HidePanel();
        }

        private void QuitGame()
        {
            ApplicationUtility.QuitGame();
        }

        private void Continue()
        {
            // Hides the menu only when no child window is open.
            if (_isChildPanelOpen == false)
                HidePanel();
        }

        private void HidePanel()
        {
            // Closes every child window directly, then hides the panel and its background. It
            // raises no Hidden event.
            if (_isChildPanelOpen == true)
            {
                _settingsWindow.gameObject.SetActive(false);
                _extrasWindow.gameObject.SetActive(false);
                _bugReportWindow.Hide();
                _loadWindow.gameObject.SetActive(false);
                _creditsWindow.gameObject.SetActive(false);
                _isChildPanelOpen = false;
            }

            panelToShow.SetActive(false);
            menuBackground.gameObject.SetActive(false);
        }
    }
}
