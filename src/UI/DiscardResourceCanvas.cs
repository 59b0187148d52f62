/*
 * Asks how much of a resource to discard, offering only the amounts the player can afford.
 * ShowPopup picks the button set from the maximum count, then activates the popup and its blur.
 * Each amount button raises OnRemoveValueSelected with its amount, and cancel raises
 * OnDiscardClicked. The amount buttons do not hide the popup themselves; Clear is passed to the
 * popup window and also hides it.
 */
using System;
using DecisionPopup;
using UITools;
using UnityEngine;

namespace UI
{
    public class DiscardResourceCanvas : HiddenUIObject
    {
        [SerializeField] private DecisionPopupWindow decisionPopupWindow;
        [SerializeField] private Blur blur;
        
        public event Action<int> OnRemoveValueSelected;
        public event Action OnDiscardClicked;  

        private const string DiscardQuestionIdKey = "Code.DiscardResourceQuestion";
        
        private PopupButtonSettings _1ResourceButtonSettings;
        private PopupButtonSettings _10ResourceButtonSettings;
        private PopupButtonSettings _100ResourceButtonSettings;
        private PopupButtonSettings _cancelButtonSettings;
       
        
        /// <summary>
        /// The four button settings are built once and reused by every ShowPopup call; the popup
        /// and blur start hidden.
        /// </summary>
        protected override void Awake()
        {
            _1ResourceButtonSettings = new PopupButtonSettings();
            _10ResourceButtonSettings = new PopupButtonSettings();
            _100ResourceButtonSettings = new PopupButtonSettings();
            
            // The amount labels are literal numbers, while the cancel label comes from a
            // localisation key.
            _1ResourceButtonSettings.SetText("1");
            _10ResourceButtonSettings.SetText("10");
            _100ResourceButtonSettings.SetText("100");
            
            _1ResourceButtonSettings.SetAction(Handle_1Clicked);
            _10ResourceButtonSettings.SetAction(Handle_10Clicked);
            _100ResourceButtonSettings.SetAction(Handle_100Clicked);

            _cancelButtonSettings = new PopupButtonSettings("Code.popup_cancel", HandleCancelClicked);
            
            decisionPopupWindow.gameObject.SetActive(false);
            blur.gameObject.SetActive(false);
        }

        /// <summary>
        /// maxResourceCount decides which amount buttons appear: 100 or more shows 1, 10 and 100;
        /// 10 up to under 100 shows 1 and 10; 1 up to under 10 shows only 1. Cancel is always
        /// included. For example, 42 offers 1, 10 and cancel.
        /// </summary>
        public void ShowPopup(float maxResourceCount)
        {
            if (maxResourceCount >= 100)
            {
                decisionPopupWindow.Show(
                    Language.LEManager.Get(DiscardQuestionIdKey, false),
                    new[]
                    {
                        _1ResourceButtonSettings,
                        _10ResourceButtonSettings,
                        _100ResourceButtonSettings,
                        _cancelButtonSettings
                    }, Clear
                );
            }
            else if (maxResourceCount < 100 && maxResourceCount >= 10)
            {
                decisionPopupWindow.Show(
                    Language.LEManager.Get(DiscardQuestionIdKey, false),
                    new[]
                    {
                        _1ResourceButtonSettings,
                        _10ResourceButtonSettings,
                        _cancelButtonSettings
                    }, Clear
                );
            }
            else if (maxResourceCount < 10 && maxResourceCount >= 1)
            {
                decisionPopupWindow.Show(
                    Language.LEManager.Get(DiscardQuestionIdKey, false),
                    new[]
                    {
                        _1ResourceButtonSettings,
                        _cancelButtonSettings
                    }, Clear
                );
            }
            else if (maxResourceCount < 1)
            {
                // Below 1 nothing can be discarded, so the cancel path runs at once and the popup
                // is never shown.
                HandleCancelClicked();
                return;
            }

            // Reached only after one of the three amount branches has filled the popup.
            Show();
        }

        public void Clear()
        {
            Hide();
        }

        private void Show()
        {
            decisionPopupWindow.gameObject.SetActive(true);
            blur.gameObject.SetActive(true);
        }

        /// <summary>
        /// The popup and the blur always change visibility together.
        /// </summary>
        private void Hide()
        {
            decisionPopupWindow.gameObject.SetActive(false);
            blur.gameObject.SetActive(false);
        }

        private void Handle_1Clicked()
        {
            // Only the chosen amount is reported; the listener has to apply it.
            OnRemoveValueSelected?.Invoke(1);
        }

        private void Handle_10Clicked()
        {
            OnRemoveValueSelected?.Invoke(10);
        }

        private void Handle_100Clicked()
        {
            OnRemoveValueSelected?.Invoke(100);
        }

        private void HandleCancelClicked()
        {
            OnDiscardClicked?.Invoke();
        }
    }
}
