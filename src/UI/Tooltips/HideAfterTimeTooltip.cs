/*
 * Tooltip whose text is looked up from a prefixed element-id key, and which hides itself once more
 * than timeAfterHide seconds of Time.time have passed since it was shown.
 */
using Language;
using TMPro;
using UnityEngine;

namespace UI.Tooltips
{
    public class HideAfterTimeTooltip : TooltipUI
    {
        [SerializeField] TextMeshProUGUI desc;
        [SerializeField] float timeAfterHide = 1f;
        private float timeShow = float.MaxValue;
        private bool wasShow = false;

        protected override void Show(EToolTipCursorAnchor tooltipAnchor)
        {
            desc.text = LEManager.Get("HIDE_AFTER_TIME_TOOLTIP_" + UIElementID) ?? "";
            timeShow = Time.time;
            wasShow = true;
            base.Show(tooltipAnchor);
        }

        public override void Update()
        {
            base.Update();
            // For example, shown at 10.0 with timeAfterHide 1, it hides on the first frame after
            // 11.0. Clearing wasShow makes it hide only once per show.
            if(wasShow && Time.time - timeShow > timeAfterHide)
            {
                wasShow = false;
                Hide(true);
            }
        }

    }
}
