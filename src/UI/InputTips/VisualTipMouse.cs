/*
 * Draws a mouse icon from separate images. The base, both buttons and the wheel start in the
 * regular color, and a button is marked by switching it to the highlighted color. The arrows,
 * place-many and select-area overlays get the highlighted color in Construct and are shown or
 * hidden through their active state. Construct stores both colors and must run before any Select
 * or Deselect call, since those calls reuse the stored values. Clear undoes every selection and
 * hides every overlay.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.InputTips
{
    public class VisualTipMouse : MonoBehaviour
    {
        [SerializeField] private Image mouseBase;
        [SerializeField] private Image mouseLeftButton;
        [SerializeField] private Image mouseRightButton;
        [SerializeField] private Image mouseWheel;
        [SerializeField] private Image topArrow;
        [SerializeField] private Image leftArrow;
        [SerializeField] private Image rightArrow;
        [SerializeField] private Image placeMany;
        [SerializeField] private Image selectArea;
        [SerializeField] private MouseWidthSetter mouseWidthSetter;
        /// <summary>
        /// Kept from Construct so later calls can switch parts between the two colors; before
        /// Construct, both hold default(Color).
        /// </summary>
        private Color _regularColor;
        private Color _highlightedColor;

        public MouseWidthSetter MouseWidthSetter => mouseWidthSetter;

        public void Construct(Color regularColor, Color highlightedColor)
        {
            _regularColor = regularColor;
            _highlightedColor = highlightedColor;
            
            mouseBase.color = _regularColor;
            mouseLeftButton.color = _regularColor;
            mouseRightButton.color = _regularColor;
            mouseWheel.color = _regularColor;
            topArrow.color = _highlightedColor;
            leftArrow.color = _highlightedColor;
            rightArrow.color = _highlightedColor;
            placeMany.color = _highlightedColor;
            selectArea.color = _highlightedColor;
        }
        
        /// <summary>
        /// Selecting only recolors and never deselects another part, so several parts can be
        /// highlighted until Clear resets them.
        /// </summary>
        public void SelectLeftMouseButton()
        {
            mouseLeftButton.color = _highlightedColor;
        }

        public void SelectRightMouseButton()
        {
            mouseRightButton.color = _highlightedColor;
        }

        public void SelectMouseWheel()
        {
            mouseWheel.color = _highlightedColor;
        }

        public void DeselectLeftMouseButton()
        {
            mouseLeftButton.color = _regularColor;
        }

        public void DeselectRightMouseButton()
        {
            mouseRightButton.color = _regularColor;
        }

        public void DeselectMouseWheel()
        {
            mouseWheel.color = _regularColor;
        }

        /// <summary>
        /// Overlays are toggled by visibility, not by color.
        /// </summary>
        public void SetTopArrow()
        {
            topArrow.gameObject.SetActive(true);
        }
        
        public void SetLeftArrow()
        {
            leftArrow.gameObject.SetActive(true);
        }

        public void SetRightArrow()
        {
            rightArrow.gameObject.SetActive(true);
        }

        public void SetPlaceMany()
        {
            placeMany.gameObject.SetActive(true);
        }

        public void SetSelectArea()
        {
            selectArea.gameObject.SetActive(true);
        }

        public void HideTopArrow()
        {
            topArrow.gameObject.SetActive(false);
        }
        
        public void HideLeftArrow()
        {
            leftArrow.gameObject.SetActive(false);
        }

        public void HideRightArrow()
        {
            rightArrow.gameObject.SetActive(false);
        }
        
        public void HidePlaceMany()
        {
            placeMany.gameObject.SetActive(false);
        }
        
        public void HideSelectArea()
        {
            selectArea.gameObject.SetActive(false);
        }

        /// <summary>
        /// Returns every part to its Construct state, so highlights or overlays from a previous use
        /// do not carry over.
        /// </summary>
        public void Clear()
        {
            DeselectLeftMouseButton();
            DeselectRightMouseButton();
            DeselectMouseWheel();
            HideTopArrow();
            HideLeftArrow();
            HideRightArrow();
            HidePlaceMany();
            HideSelectArea();
        }
    }
}
