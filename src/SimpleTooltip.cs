/*
 * Fills the description text on show from the localized entry for UIElementID, with control
 * descriptions replaced by ControlsDescriptionReplacer.
 */
using GameInput;
using TMPro;
using UI.Tooltips;
using UnityEngine;

public class SimpleTooltip : TooltipUI
{
    [SerializeField]
    private TextMeshProUGUI desc;

    protected override void Show(EToolTipCursorAnchor tooltipAnchor)
    {
        base.Show(tooltipAnchor);
        // A null id or a null lookup result falls back to an empty string, so the replacer never
        // receives null.
        var baseText = Language.LEManager.Get(UIElementID ?? "") ?? "";
        baseText = ControlsDescriptionReplacer.CheckAndReplaceControlsDescription(baseText);
        desc.text = baseText;
    }
}
