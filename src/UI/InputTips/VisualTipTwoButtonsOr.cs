/*
 * Shows two keys side by side with an 'or' label between them, sizes the group to their combined
 * width and shifts the center point toward the narrower key.
 */
using TMPro;
using UnityEngine;

namespace UI.InputTips
{
    public class VisualTipTwoButtonsOr : MonoBehaviour
    {
        [SerializeField] private RectTransform rectTransform;
        [SerializeField] private RectTransform centerPoint;
        [SerializeField] private VisualTipButton firstButton;
        [SerializeField] private VisualTipButton secondButton;
        [SerializeField] private TextMeshProUGUI orText;
        
        public void Construct(Color regularColor, Color highlightedColor)
        {
            firstButton.Construct(regularColor, highlightedColor);
            secondButton.Construct(regularColor, highlightedColor);
            orText.color = regularColor;
        }

        public void SetKeys(KeyCode firstKeyToPress, KeyCode secondKeyToPress)
        {
            // The first key given is drawn by secondButton and the second by firstButton.
            secondButton.SetKey(firstKeyToPress);
            firstButton.SetKey(secondKeyToPress);
            UpdateSize();
        }

        /// <summary>
        /// Reads the button widths after SetKey has resized them, so it has to follow both SetKey
        /// calls.
        /// </summary>
        private void UpdateSize()
        {
            float firstButtonWidth = firstButton.RectTransform.rect.width;
            float secondButtonWidth = secondButton.RectTransform.rect.width;
            float orTextWidth = orText.rectTransform.rect.width;
            float overallWidth = firstButtonWidth + secondButtonWidth + orTextWidth;
            
            rectTransform.SetWidthX(overallWidth);

            float minWidth = Mathf.Min(firstButtonWidth, secondButtonWidth);
            
            /*
             * Коэффициент, 
             * необходимый, 
             * чтобы сместить руководство 
             * (точку между кнопками и текстом) 
             * к меньшей кнопке
             */
            float sign = Mathf.Sign(firstButtonWidth - secondButtonWidth);
            
            // Mathf.Sign returns 1 for zero, so equal widths take the positive branch. For
            // example, with first 40, second 60 and 'or' 30, the total is 130, the minimum is 40,
            // the sign is -1 and the offset is (65 - 40 - 15) × -1 = -10.
            float offsetX = (overallWidth / 2 - minWidth - orTextWidth / 2) * sign;
            centerPoint.anchoredPosition = new Vector2(offsetX, 0);
        }
    }
}
