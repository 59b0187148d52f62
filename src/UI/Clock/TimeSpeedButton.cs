/*
 * Speed button with three looks: active (background on, icon in the click color), inactive
 * (background off, default color) and blinking, which is an endless DOTween loop that flips the
 * icon color. Init must supply the blink interval before Blink is used. Activate, Deactivate,
 * Blink and Destroy each kill any running blink first, so only one sequence drives the icon at a
 * time.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI.Clock
{
    public class TimeSpeedButton : BaseButtonUI
    {
        [SerializeField] private Image backgroundImage;
        [SerializeField] private Image iconImage;
        
        public Action OnClicked;
        
        private Sequence _currSequence;
        private float _blinkTime;
        private bool _isActive;
        private Color _clickColor;
        private Color _defaultColor;

        protected override void Awake()
        {
            base.Awake();

            _defaultColor = iconImage.color;
            _clickColor = ColorsMaterialsConfig.Instance.dictionaryColors.buttonIconOnClickColor;
        }

        protected override void Destroy()
        {
            base.Destroy();
            
            KillBlinking();
        }

        public void Init(UIConfig uiConfig)
        {
            _blinkTime = uiConfig.timeButtonBlinkTime;
        }

        protected override void OnPointerClick(PointerEventData eventData)
        {
            OnClicked?.Invoke();
        }

        protected override void OnPointerEnter(PointerEventData eventData)
        {
            // An active button keeps its highlight, so hover only tints inactive buttons.
            if (!_isActive)
                Highlight();
        }

        protected override void OnPointerExit(PointerEventData eventData)
        {
            if (!_isActive)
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

        public override void Activate()
        {
            KillBlinking();
            
            _isActive = true;
            backgroundImage.enabled = true;
            Highlight();
        }

        public override void Deactivate()
        {
            KillBlinking();
            
            _isActive = false;
            backgroundImage.enabled = false;
            Unhighlight();
        }

        public void Blink()
        {
            KillBlinking();
            
            Unhighlight();
            
            // Each loop waits the interval, highlights, waits again and unhighlights. With a blink
            // time of 0.5, the icon is dark for 0.5 s and then lit for 0.5 s, a one-second cycle.
            // SetLoops(-1) repeats the loop until it is killed.
            _currSequence = DOTween.Sequence();
            _currSequence.AppendInterval(_blinkTime);
            _currSequence.AppendCallback(Highlight);
            _currSequence.AppendInterval(_blinkTime);
            _currSequence.AppendCallback(Unhighlight);
            _currSequence.SetLoops(-1);
        }

        private void KillBlinking()
        {
            // The null check is needed because no sequence exists until the first Blink.
            _currSequence?.Kill();
        }
    }
}
