/*
 * Tooltip that shows its element id itself as the text, without any translation.
 */
using TMPro;
using UnityEngine;

namespace UI.Tooltips
{
    public class SimpleDescTooltipWithIdAsText : TooltipUI
    {
        [SerializeField] TextMeshProUGUI desc;

        protected override void Show(EToolTipCursorAnchor tooltipAnchor)
        {
            base.Show(tooltipAnchor);
            desc.text = UIElementID; 
        }

        public override void Show(string uiElementID, EToolTipCursorAnchor tooltipAnchor)
        {
            // An empty id returns without calling the base Show, so the tooltip is not shown and
            // keeps its previous state.
            if (uiElementID == "")
            {
                return;
            }

            base.Show(uiElementID, tooltipAnchor);
        }
    }
}
