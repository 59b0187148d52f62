/*
 * Holds one warning line in the UI; its text and icon are set from outside, and Text reads back
 * the text currently shown.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI.InfoPanels
{
    /// <summary>
    /// Single warning entry with text and icon.
    /// </summary>
    public class WarningPanel : MonoBehaviour
    {
        public string Text => warningText.text;
        
        [SerializeField]
        private TextMeshProUGUI warningText;

        [SerializeField]
        private Image _warningImage;

        public void SetWarningText(string newWarning)
        {
            warningText.text = newWarning;
        }

        public void SetWarningIcon(Sprite newIcon)
        {
            _warningImage.sprite = newIcon;
        }
    }
}
