/*
 * Lays out one row of the credits: a name, a role heading, or an empty spacer. Clear hides every
 * part, and each setter switches on its own text and resizes the row's height; SetSpan only
 * resizes, leaving an empty gap as tall as spanRect.
 */
using TMPro;
using UnityEngine;

namespace UI
{
    public class CreditsTextLine : MonoBehaviour
    {
        [SerializeField] private RectTransform lineRect;
        [SerializeField] private TextMeshProUGUI firstLastNameText;
        [SerializeField] private TextMeshProUGUI positionText;
        [SerializeField] private RectTransform spanRect;

        /// <summary>
        /// Sets both texts but neither activates them nor resizes the row.
        /// </summary>
        public void SetCreditsTextLine(string firstLastName, string position)
        {
            firstLastNameText.text = firstLastName;
            positionText.text = position;
        }
        
        public void SetFirstLastName(string firstLastName)
        {
            firstLastNameText.gameObject.SetActive(true);
            firstLastNameText.text = firstLastName;

            SetRect(positionText.rectTransform.sizeDelta.y);
        }

        public void SetPosition(string position)
        {
            positionText.gameObject.SetActive(true);
            positionText.text = position;

            SetRect(positionText.rectTransform.sizeDelta.y);
        }

        public void SetSpan()
        {
            SetRect(spanRect.sizeDelta.y);
        }

        /// <summary>
        /// Only the height changes; the row keeps its current width.
        /// </summary>
        private void SetRect(float newHeight)
        {
            var newSize = lineRect.sizeDelta;
            newSize.y = newHeight;
            
            lineRect.sizeDelta = newSize;
        }

        public void Clear()
        {
            firstLastNameText.gameObject.SetActive(false);
            positionText.gameObject.SetActive(false);
            spanRect.gameObject.SetActive(false);
        }
    }
}
