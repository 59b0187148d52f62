/*
 * Fills a title-and-description tooltip from localized strings keyed by the element id plus
 * "_name" and "_description". Each string first passes through the controls description replacer.
 * The separator line is shown only when the description is non-empty.
 */
using Language;
using TMPro;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace UI.Tooltips
{
    public class TitleAndDescTooltip : TooltipUI
    {
        [UnityEngine.SerializeField]
        private TextMeshProUGUI title;
        [UnityEngine.SerializeField]
        private TextMeshProUGUI desc;
        [UnityEngine.SerializeField]
        private Image line;

        public override void Awake()
        {
            base.Awake();
        }

        /// <summary>
        /// Called by the base Show before the layout rebuild, so the text set here decides the
        /// measured size.
        /// </summary>
        protected override void Show(EToolTipCursorAnchor tooltipAnchor)
        {
            string titleText = LEManager.Get(UIElementID + "_name");
            titleText = GameInput.ControlsDescriptionReplacer.CheckAndReplaceControlsDescription(titleText);
            title.text = titleText;

            string descText = LEManager.Get(UIElementID + "_description");
            descText = GameInput.ControlsDescriptionReplacer.CheckAndReplaceControlsDescription(descText);
            desc.text = descText;
            line.enabled = descText.Length > 0;
        }
    }
}
