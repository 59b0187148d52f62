/*
 * Wraps the continue button on the tile selector. It passes pointer enter and exit events to
 * public callbacks, and its enabled state switches clicks, the colour of every image and the
 * optional fill image together. It also controls a tooltip that starts locked.
 */
using System;
using Language;
using Sirenix.Utilities;
using UI.Tooltips;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UITools
{
    public class TilerContinueGameButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public Action<PointerEventData> onPointerEnter;
        public Action<PointerEventData> onPointerExit;
            
        public Button button;

        [SerializeField]
        private Image[] images;

        [SerializeField]
        private Image fillImage;
            
        [SerializeField]
        private Color disabledBtnColor;

        [SerializeField]
        private TMPro.TextMeshProUGUI label;

        [SerializeField]
        private TooltipTriggerUI _tooltipTrigger;
            
        private const string ContinueTranslationKey = "StaticTranslate.Continue";
        private const string MarkAsPreferredLocationTranslationKey = "Code.tileSelector.markAsPreferredLocation";

        private void Start()
        {
            SetTooltipActiveState(false);
        }

        public void SetLabelText(bool isLocationSuggested)
        {
            label.text = LEManager.Get(ContinueTranslationKey);
        }

        /// <summary>
        /// The callbacks are invoked directly, so both need to be assigned before the pointer
        /// reaches the button.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData)
        {
            onPointerEnter.Invoke(eventData);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            onPointerExit.Invoke(eventData);
        }

        public void SetEnabled(bool value)
        {
            button.interactable = value;

            // Enabled images are tinted white and disabled ones get disabledBtnColor.
            images.ForEach(p => p.color = value ? Color.white : disabledBtnColor);
            
            if (fillImage)
            {
                fillImage.enabled = value;
            }

            // Enabling the button also locks the tooltip; disabling leaves its lock state as it
            // was.
            if (value)
            {
                _tooltipTrigger?.SetLocked(true);
            }
        }

        /// <summary>
        /// The argument is inverted: true unlocks the tooltip and false locks it.
        /// </summary>
        public void SetTooltipActiveState(bool state)
        {
            _tooltipTrigger.SetLocked(!state);
        }
    }
}
