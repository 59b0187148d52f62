/*
 * Tooltip for a resource exchange. It shows a localised title and description and refreshes them
 * whenever the language changes.
 */
using TMPro;
using UnityEngine;

namespace UI.ToolTipUIType
{
    public class ExchangeTooltip : Tooltips.TooltipUI
    {
        [SerializeField] private TextMeshProUGUI title;
        [SerializeField] private TextMeshProUGUI description;

        public override void Awake()
        {
            base.Awake();

            Language.LEManager.OnLanguageChanged += HandleLanguageChanged;

            // Text is set now only if a language is already loaded; otherwise the
            // OnLanguageChanged handler fills it later.
            if (MonoBehaviourSingleton<Language.LEManager>.Instance.CurrentLaungageLoad)
            {
                UpdateText();
            }
        }

        private void OnDestroy()
        {
            // The event is static, so it is detached here to stop a destroyed tooltip from being
            // updated.
            Language.LEManager.OnLanguageChanged -= HandleLanguageChanged;
        }

        private void HandleLanguageChanged()
        {
            UpdateText();
        }

        private string TitleKey = "Simple_Tooltip_Desc_Squad_Panel_Next_startExchangeResorces";
        private string DescriptionKey = "ExchangeTooltip.Description";

        public void Show()
        {
            // Uses the element id kept by the base tooltip and anchors the tooltip to the cursor's
            // bottom left.
            Show(UIElementID, Tooltips.EToolTipCursorAnchor.Left_Bottom);
        }

        private void UpdateText()
        {
            title.text = Language.LEManager.Get(TitleKey);
            description.text = Language.LEManager.Get(DescriptionKey);
        }
    }
}
