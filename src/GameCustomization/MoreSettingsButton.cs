/*
 * Opens and closes the extra-settings panel and keeps the button label in step: the label shows
 * the "less" text while the panel is open and the "more" text while it is closed. The panel starts
 * hidden, and the label is refreshed on each switch and on each language change.
 */
using Language;
using TMPro;
using UnityEngine;

namespace GameCustomization
{
    public class MoreSettingsButton : MonoBehaviour
    {
        [SerializeField] private GameObject moreSettingsPanel;
        [SerializeField] private TextMeshProUGUI buttonLabel;

        private void Start()
        {
            moreSettingsPanel.SetActive(false);
            LEManager.OnLanguageChanged += TranslateLabel;

            if (LEManager.Instance.CurrentLaungageLoad)
            {
                TranslateLabel();
            }
        }

        private void OnDestroy()
        {
            LEManager.OnLanguageChanged -= TranslateLabel;
        }

        public void Switch()
        {
            moreSettingsPanel.SetActive(!moreSettingsPanel.activeSelf);
            // The label is recomputed after the flip, so it describes the panel's new state.
            TranslateLabel();
        }

        private void TranslateLabel()
        {
            buttonLabel.text = moreSettingsPanel.activeSelf ? LEManager.Get(LessSettingsTranslateKey) :
                                   LEManager.Get(MoreSettingsTranslateKey);
        }

        private const string MoreSettingsTranslateKey = "Code.gameCustomization.moreSettings";
        private const string LessSettingsTranslateKey = "Code.gameCustomization.lessSettings";
    }
}
