/*
 * Tooltip showing a building's description, translated from a key made of "Code.buildings_", the
 * element id and "_description".
 */
using TMPro;
using UnityEngine;

namespace UI.Tooltips
{
    public class SimpleStructureDescTooltipWithIdAsText : TooltipUI
    {
        [SerializeField] TextMeshProUGUI desc;

        protected override void Show(EToolTipCursorAnchor tooltipAnchor)
        {
            base.Show(tooltipAnchor);
            var text = Language.LEManager.Get("Code.buildings_" + UIElementID + "_description");
            desc.text = text;
        }
    }
}
