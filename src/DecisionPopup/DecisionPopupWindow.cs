/*
 * Fills the popup with a message and rebuilds its buttons from the given settings. Each button
 * gets the reset action together with its settings.
 */
using System;
using TMPro;
using UnityEngine;
using Utilities.Extensions;

namespace DecisionPopup
{
    public class DecisionPopupWindow : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI messageContainer;
        [SerializeField] private Transform buttonsContainer;
        [SerializeField] private DecisionButton buttonPrefab;

        public void Show(string text, PopupButtonSettings[] buttons, Action reset)
        {
            messageContainer.text = text;

            // Removes buttons left from an earlier Show, so each call shows only the current set.
            buttonsContainer.DestroyChildren();
            foreach (var button in buttons)
            {
                // Null entries are skipped, so the array can hold empty slots.
                if (button == null)
                    continue;

                var decisionButton = Instantiate(buttonPrefab, buttonsContainer);
                decisionButton.Init(button, reset);
            }
        }
    }
}
