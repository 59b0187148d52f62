/*
 * Extras menu panel that keeps five button labels in the current language and routes four buttons
 * to the map editor, the Steam overlay web pages for workshop and guides, and the launcher. Awake
 * fills the labels at once only when the language is already loaded, then follows every later
 * language change through a static event. OnDestroy unsubscribes from that event, so a destroyed
 * window is not called back.
 */
using UI.EscMenu;
using BrinoNia.Launcher.Runtime;
using MapEditor;
using Language;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI.EscapeWindow
{
    public class ExtrasWindow : MenuPanel
    {
        private readonly string backButtonTranslationKey = "Code.settings.button.back";
        private readonly string mapEditorTranslationKey =  "Code.extras.mapEditor";
        private readonly string workshopTranslationKey =  "Code.extras.workshop";
        private readonly string moreGamesTranslationKey =  "Code.extras.moreGames";
        private readonly string GuidesTranslationKey = "Code.extras.guides";

        [SerializeField] private TextMeshProUGUI backButtonLabel;
        [SerializeField] private Button mapEditorButton;
        [SerializeField] private Button workshopButton;
        [SerializeField] private Button moreGamesButton;
        [SerializeField] private Button guidesButton;
        [SerializeField] private TextMeshProUGUI mapEditorLabel;
        [SerializeField] private TextMeshProUGUI workshopLabel;
        [SerializeField] private TextMeshProUGUI moreGamesLabel;
        [SerializeField] private TextMeshProUGUI guidesLabel;

        private const string workshopUrl = "https://steamcommunity.com/app/1465460/workshop/";
        private const string guidesUrl = "https://steamcommunity.com/app/1465460/guides/";

        protected override void Awake()
        {
            base.Awake();
            
            // When the current language has not loaded yet, the labels stay as authored until
            // OnLanguageChanged fires and calls SetTranslateText.
            if (LEManager.Instance._currentLaungage.Load) SetTranslateText();
            // The event is static, so without the removal in OnDestroy it would keep calling into
            // this destroyed component.
            LEManager.OnLanguageChanged += SetTranslateText;

            // Listeners are added once here and are not removed anywhere in this class.
            mapEditorButton.onClick.AddListener(OpenMapEditor);
            workshopButton.onClick.AddListener(OpenWorkshop);
            moreGamesButton.onClick.AddListener(OpenLauncher);
            guidesButton.onClick.AddListener(OpenGuides);
        }
        
        private void OnDestroy() {
            LEManager.OnLanguageChanged -= SetTranslateText;
        }

        private void SetTranslateText() {
            backButtonLabel.text = LEManager.Get(backButtonTranslationKey);
            mapEditorLabel.text = LEManager.Get(mapEditorTranslationKey);
            workshopLabel.text = LEManager.Get(workshopTranslationKey);
            moreGamesLabel.text = LEManager.Get(moreGamesTranslationKey);
            guidesLabel.text = LEManager.Get(GuidesTranslationKey);
        }
        
        private void OpenMapEditor()
        {
            MapEditorController.Instance.OpenByUrl();
        }
        
        private void OpenWorkshop()
        {
            // The page opens inside the Steam overlay, not in an external browser.
            SteamFriends.ActivateGameOverlayToWebPage(workshopUrl);
        }
        
        private void OpenLauncher()
        {
            LauncherManager.Show(false);
        }
        
        private void OpenGuides()
        {
            SteamFriends.ActivateGameOverlayToWebPage(guidesUrl);
        }
    }
}
