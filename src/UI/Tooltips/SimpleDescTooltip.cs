/*
 * Tooltip whose description is the translation of a prefixed element-id key, with
 * control-description placeholders replaced before display.
 */
using TMPro;
using UnityEngine;

namespace UI.Tooltips
{
    public class SimpleDescTooltip : TooltipUI
    {
        [SerializeField] TextMeshProUGUI desc;

        protected override void Show(EToolTipCursorAnchor tooltipAnchor)
        {
            base.Show(tooltipAnchor);
            // A missing translation that comes back as null becomes empty text.
            string text =  Language.LEManager.Get("Simple_Tooltip_Desc_" + UIElementID) ?? "";
            text = GameInput.ControlsDescriptionReplacer.CheckAndReplaceControlsDescription(text);
            desc.text = text;
        }
    }
}
