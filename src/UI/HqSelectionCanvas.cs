/*
 * Opens a decision popup with either confirm and deny buttons or a deny button alone, and passes
 * Clear as the popup's callback. Show and Hide only toggle the popup's GameObject.
 */
using UITools;
using DecisionPopup;
using UnityEngine;

namespace UI
{
    public class HqSelectionCanvas : HiddenUIObject
    {
        [SerializeField] private DecisionPopupWindow decisionPopupWindow;

        public void Setup(string text, PopupButtonSettings onConfirmSettings, PopupButtonSettings onDenySettings)
        {
            decisionPopupWindow.gameObject.SetActive(true);
            // Buttons are passed in confirm-then-deny order. Clear is handed to the popup as its
            // callback, so invoking it hides the popup object.
            decisionPopupWindow.Show(text, new[] { onConfirmSettings, onDenySettings }, Clear);
            Show();
        }

        public void Setup(string text, PopupButtonSettings onDenySettings)
        {
            decisionPopupWindow.gameObject.SetActive(true);
            // The single-button overload offers only the deny choice.
            decisionPopupWindow.Show(text, new[] { onDenySettings }, Clear);
            Show();
        }

        public void Clear()
        {
            Hide();
        }

        private void Show()
        {
            decisionPopupWindow.gameObject.SetActive(true);
        }

        private void Hide()
        {
            decisionPopupWindow.gameObject.SetActive(false);
        }
    }
}
