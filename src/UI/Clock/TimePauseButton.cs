/*
 * Pause button whose look follows the pause state: while paused, the background is shown, the icon
 * keeps the click color and hover highlighting is suppressed. The state only changes through
 * SetUpPause. A click raises OnClicked and then redraws from the stored state.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI.Clock
{
    public class TimePauseButton : BaseButtonUI
    {
        [SerializeField] private Image backgroundImage;
        [SerializeField] private Image iconImage;
        
        public Action OnClicked;
        
        private bool _isPaused;
        private Color _clickColor;
        private Color _defaultColor;

        protected override void Awake()
        {
            base.Awake();

            _defaultColor = iconImage.color;
            _clickColor = ColorsMaterialsConfig.Instance.dictionaryColors.buttonIconOnClickColor;
        }

        public void SetUpPause(bool isPaused)
        {
            _isPaused = isPaused;
            
            backgroundImage.enabled = isPaused;
            iconImage.color = isPaused ? _clickColor : _defaultColor;
        }

        protected override void OnPointerClick(PointerEventData eventData)
        {
            // Handlers run first, so if one of them reports a new state through SetUpPause, the
            // redraw below already uses it.
            OnClicked?.Invoke();
            
            backgroundImage.enabled = _isPaused;
            iconImage.color = _isPaused ? _clickColor : _defaultColor;
        }

        protected override void OnPointerEnter(PointerEventData eventData)
        {
            // While paused, the icon already holds the click color, so hover changes are skipped
            // to keep that color.
            if (!_isPaused)
                Highlight();
        }

        protected override void OnPointerExit(PointerEventData eventData)
        {
            if (!_isPaused)
                Unhighlight();
        }

        protected override void Unhighlight()
        {
            iconImage.color = _defaultColor;
        }

        protected override void Highlight()
        {
            iconImage.color = _clickColor;
        }
    }
}
