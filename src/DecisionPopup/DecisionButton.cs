/*
 * Binds one popup button to its settings. The label shows the settings text, and a click runs the
 * popup reset, then the settings action, then raises a shared static event.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DecisionPopup
{ 
    public class DecisionButton : MonoBehaviour
    {
        public Button button;
        public TextMeshProUGUI label;
    
        public PopupButtonSettings Settings { get; private set; }

        /// <summary>
        /// Static, so one subscription hears clicks from every button. It fires only for buttons
        /// whose settings carry an action.
        /// </summary>
        public static event Action<DecisionButton> Clicked;
        
        public void Init(PopupButtonSettings settings, Action reset)
        {
            Settings = settings;

            label.text = settings.BtnText;

            // This listener is registered before the action listener, so on a click the popup
            // reset runs ahead of the button's own action.
            if (reset != null)
            {
                button.onClick.AddListener(() =>
                {
                    reset.Invoke();
                });   
            }

            if (settings?.ActionOnClick == null)
            {
                return;
            }
        
            button.onClick.AddListener(() =>
            {
                settings.ActionOnClick.Invoke();
                Clicked?.Invoke(this);
            });
        }
    }
}
