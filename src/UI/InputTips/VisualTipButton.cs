/*
 * Draws a single keyboard key as a framed label whose width follows the key's name. SetKey picks
 * the label, measures it and resizes both the text and the frame around it, while Construct sets
 * the frame and text colors.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI.InputTips
{
    public class VisualTipButton : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI buttonText;
        [SerializeField] private Image frame;
        [SerializeField] private RectTransform rectTransform;
        [SerializeField] private bool reversedPositionToText;
        
        private const string ControlKeyName = "CTRL";
        private const string ShiftKeyName = "SHIFT";
        private const string AltKeyName = "ALT";
        /// <summary>
        /// Padding added on each side of the text, also used as the text's horizontal offset from
        /// its anchor.
        /// </summary>
        private const float StartLeftOffset = 5f;

        public RectTransform RectTransform => rectTransform;
        
        public void Construct(Color regularColor, Color highlightedColor)
        {
            frame.color = regularColor;
            buttonText.color = highlightedColor;
        }

        /// <summary>
        /// The width is at least the rect height, so a short label still gives a square key. For
        /// example, with a height of 30 and a text width of 12, the text gets 30 and the frame gets
        /// 30 + 5 + 5 = 40.
        /// </summary>
        public void SetKey(KeyCode keyToPress)
        {
            buttonText.text = SelectKeyName(keyToPress);
            float preferredWidth = buttonText.GetPreferredValues(buttonText.text).x;
            preferredWidth = Mathf.Max(preferredWidth, rectTransform.rect.height);
            UpdateButtonWidth(preferredWidth);
        }

        private void UpdateButtonWidth(float preferredTextWidth)
        {
            // Moves the text 5 units away from its anchor, to the left when reversedPositionToText
            // is set and to the right otherwise.
            if (reversedPositionToText)
            {
                buttonText.rectTransform.anchoredPosition = new Vector2(-StartLeftOffset, 0);            
            }
            else
            {
                buttonText.rectTransform.anchoredPosition = new Vector2(StartLeftOffset, 0);            
            }
            buttonText.rectTransform.SetWidthX(preferredTextWidth);
            rectTransform.SetWidthX(buttonText.rectTransform.rect.width + StartLeftOffset + StartLeftOffset);
        }

        /// <summary>
        /// Left and right modifiers share one label; any other key shows its KeyCode enum name,
        /// such as Space.
        /// </summary>
        private string SelectKeyName(KeyCode keyToPress)
        {
            if (keyToPress == KeyCode.LeftControl || keyToPress == KeyCode.RightControl)
            {
                return ControlKeyName;            
            }

            if (keyToPress == KeyCode.LeftShift || keyToPress == KeyCode.RightShift)
            {
                return ShiftKeyName;
            }

            if (keyToPress == KeyCode.LeftAlt || keyToPress == KeyCode.RightAlt)
            {
                return AltKeyName;
            }
            
            return keyToPress.ToString();
        }
    }
}
