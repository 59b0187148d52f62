/*
 * Shows a modal decision popup. It records a label for the current popup and hands the text and
 * button settings to the window, with ResetPopup as the reset callback. It then activates the
 * window, blurs the background and raises OnShow. ResetPopup recentres the layout, hides the
 * window and blur, and raises OnHide; it also runs in Awake, so the popup starts hidden.
 * _isRecentPopupActive is set by SetState, so SetPopupVisibility can toggle the window only while
 * a popup is open.
 */
using System;
using UITools;
using UnityEngine;

namespace DecisionPopup
{
    public class DecisionPopupController : HiddenUIObject
    {
        [SerializeField] private DecisionPopupWindow decisionPopupWindow;
        [SerializeField] private UI.Blur blur;
        [SerializeField] private DecisionPopupLayoutSetter layoutSetter;

        private bool _isRecentPopupActive;

        public DecisionPopupLayoutSetter LayoutSetter => layoutSetter;

        public UI.Blur Blur => blur;

        public string CurrentContainerLabel { get; private set; }

        public event Action OnShow;

        public event Action OnHide;

        protected override void Awake()
        {
            ResetPopup();
        }

        private void SetState(bool state)
        {
            decisionPopupWindow.gameObject.SetActive(state);

            _isRecentPopupActive = state;
            
            if (state)
            {
                blur.MakeBlur();
                
                OnShow?.Invoke();
            }
            else
            {
                blur.Hide();
                
                OnHide?.Invoke();
            }
        }

        /// <summary>
        /// Two-button form. Either settings may be null, and null entries are passed on to the
        /// window inside the array.
        /// </summary>
        public void Show(string text, PopupButtonSettings onConfirmSettings = null, PopupButtonSettings onDenySettings = null, string label = "")
        {
            Show(text, new[] { onConfirmSettings, onDenySettings }, label);
        }

        public void Show(string text, PopupButtonSettings[] buttons, string label = "")
        {
            SetContainerLabel(label, text);
            decisionPopupWindow.Show(text, buttons, ResetPopup);
            SetState(true);
        }
        
        public void ResetPopup()
        {
            layoutSetter.SetLayout(DecisionPopupLayout.Center);
            SetState(false);
        }

        /// <summary>
        /// An empty or null label falls back to the popup text. For example, Show("Quit?") records
        /// "Quit?" as CurrentContainerLabel.
        /// </summary>
        private void SetContainerLabel(string label, string text)
        {
            if (string.IsNullOrEmpty(label))
            {
                CurrentContainerLabel = text;
                return;
            }

            CurrentContainerLabel = label;
        }
        
        /// <summary>
        /// Only toggles the window's active state, without touching the blur or raising events.
        /// Hiding here keeps the popup counted as open, so a later call can show it again.
        /// </summary>
        public void SetPopupVisibility(bool visible)
        {
            if (!_isRecentPopupActive)
            {
                return;
            }
            
            decisionPopupWindow.gameObject.SetActive(visible);
        }

        /// <summary>
        /// Single confirm button: the deny slot is null and the label is the fixed "NoFreeSpace",
        /// so CurrentContainerLabel identifies this popup.
        /// </summary>
        public void ShowThereIsNoSpacePopup(Action onConfirm = null)
        {
            Show(Language.LEManager.Get("StaticTranslate.NoFreeSpace", false), new PopupButtonSettings("Code.popup_confirm", onConfirm), null, "NoFreeSpace");
        }
    }
}
