/*
 * Highlights a TextMeshPro label by switching its color when the pointer events handled in
 * `UIHighlighter` call it. `Init` records the label's starting color as `DefaultColor`.
 * `UnHighlight` restores that color and clears `Selected`. `SetActiveColor` dims or restores the
 * alpha of both the label and `DefaultColor`, so a later `UnHighlight` keeps the dim level.
 * `SetWorking(false)` turns every color change into a no-op.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utilities.Extensions;

namespace UI
{
    public class TextHighlighter : UIHighlighter
    {
        [SerializeField]
        private TextMeshProUGUI textToHighlight;
        [SerializeField]
        protected Color highlightTextColor;

        /// <summary>
        /// Lets `Init` run from outside before `Awake`; `Awake` then keeps the color already
        /// recorded instead of reading it again.
        /// </summary>
        private bool _hasInited;
        private bool _isWorking;

        protected override void Awake()
        {
            base.Awake();

            _isWorking = true;
            if (!_hasInited)
            {
                Init();
            }
        }

        public override void Init()
        {
            // Must run before any highlight, because `UnHighlight` writes this color back to the
            // label.
            DefaultColor = textToHighlight.color;
            _hasInited = true;
        }

        public void SetWorking(bool isWorking)
        {
            _isWorking = isWorking;
        }

        protected override void Highlight()
        {
            if (!_isWorking)
            {
                return;
            }

            textToHighlight.color = highlightTextColor;
        }

        public override void UnHighlight()
        {
            if (!_isWorking)
            {
                return;
            }
            
            // Clearing `Selected` here means an `OnDisable` or an outside call also ends a click
            // selection.
            Selected = false;
            textToHighlight.color = DefaultColor;
        }

        public override void SetActiveColor(bool active)
        {
            if (!_isWorking)
            {
                return;
            }

            // The alpha goes to 1 when active and 0.2 when not. `highlightTextColor` is left
            // untouched, so a highlight shows its own alpha whatever the active state.
            if (active)
            {
                SetTextAlpha(1f);
                DefaultColor = new Color(DefaultColor.r, DefaultColor.g, DefaultColor.b, 1f);
            }
            else
            {
                SetTextAlpha(0.2f);
                DefaultColor = new Color(DefaultColor.r, DefaultColor.g, DefaultColor.b, 0.2f);
            }
        }

        private void SetTextAlpha(float alpha)
        {
            if (!_isWorking)
            {
                return;
            }

            MaskableGraphicColorHandler.SetAlpha(textToHighlight, alpha);
        }
    }
}
