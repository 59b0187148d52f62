/*
 * Toggles the adapt icon in a header and moves the bar's left edge to make room for it:
 * leftBarOffset when the icon is shown, zero when it is hidden.
 */
using UnityEngine;

namespace UI.InfoPanels
{
    public class PartialIconHeaderSetter : MonoBehaviour
    {
        [SerializeField]
        private RectTransform adaptIconRect;

        [SerializeField]
        private RectTransform barRect;

        [SerializeField]
        private float leftBarOffset;

        public void SetAdaptIconState(bool state)
        {
            adaptIconRect.gameObject.SetActive(state);

            if (state)
            {
                // Only offsetMin.x changes; the struct is copied, edited and assigned back, so y
                // stays as it was.
                var offsetMin = barRect.offsetMin;
                offsetMin.x = leftBarOffset;
                barRect.offsetMin = offsetMin;
            }
            else
            {
                var offsetMin = barRect.offsetMin;
                offsetMin.x = 0f;
                barRect.offsetMin = offsetMin;
            }
        }
    }
}
