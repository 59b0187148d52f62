/*
 * Research tooltip showing a name, a description and an estimated time, with close and cancel
 * buttons that raise events for the owner to handle. While the tooltip is locked, the base class's
 * per-frame Update is skipped. The time label is translated in Awake if a language is already
 * loaded, and again on every language change. OnDestroy removes each subscription that Awake
 * added.
 */
using Language;
using System;
using TMPro;
using UITools;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UI.Tooltips
{
    public class ResearchTooltip : TooltipUI
    {
        [SerializeField] TextMeshProUGUI researchName;
        [SerializeField] TextMeshProUGUI researchDescription;
        [SerializeField] TextMeshProUGUI researchTime;
        [SerializeField] TextMeshProUGUI researchTimeLabel;
        [SerializeField] EventTriggerComponent closeButton;
        [SerializeField] EventTriggerComponent cancelButton;

        public bool IsLocked => _isLocked;
        private bool _isLocked = false;

        private const string researchTimeLabelKey = "Code.researchPanel.estimatedResearchTime";

        public event Action OnCancelClicked;
        public event Action OnTooltipClosed;

        public override void Awake()
        {
            base.Awake();

            // If no language is loaded yet, the label stays as it is until the first
            // OnLanguageChanged call.
            if (LEManager.Instance._currentLaungage.Load)
            {
                SetTranslateText();
            }

            // OnLanguageChanged is a static event, so it would keep calling into this component
            // after destruction if OnDestroy did not unsubscribe.
            LEManager.OnLanguageChanged += SetTranslateText;
            closeButton.OnPointerClickAction += CloseTooltip;
            cancelButton.OnPointerClickAction += CancelResearch;

            _isLocked = false;
        }

        private void OnDestroy()
        {
            LEManager.OnLanguageChanged -= SetTranslateText;
            closeButton.OnPointerClickAction -= CloseTooltip;
            cancelButton.OnPointerClickAction -= CancelResearch;
        }

        /// <summary>
        /// Title and description are supplied by the caller as finished text, not as translation
        /// keys.
        /// </summary>
        public void Show(string title, string description)
        {
            researchName.text = title;
            researchDescription.text = description;
            base.Show(UIElementID, EToolTipCursorAnchor.Right_Top);
        }

        public void UpdateResearchTime(string newTime) => researchTime.text = newTime;

        public void LockTooltip() => _isLocked = true;

        public void UnlockTooltip() => _isLocked = false;

        /// <summary>
        /// While locked, the base Update does not run at all, so any per-frame behaviour it has is
        /// paused.
        /// </summary>
        public override void Update()
        {
            if (!_isLocked)
            {
                base.Update();
            }
        }

        public void SetCancelVisibility(bool setVisible)
        {
            cancelButton.gameObject.SetActive(setVisible);
        }

        private void SetTranslateText()
        {
            researchTimeLabel.text = LEManager.Get(researchTimeLabelKey);
        }

        private void CloseTooltip(PointerEventData eventData)
        {
            OnTooltipClosed?.Invoke();
        }

        private void CancelResearch(PointerEventData eventData)
        {
            // Cancel raises OnCancelClicked first and then OnTooltipClosed, so close subscribers
            // run for both buttons.
            OnCancelClicked?.Invoke();
            CloseTooltip(eventData);
        }
    }
}
