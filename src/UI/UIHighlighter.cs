/*
 * Base for UI elements that highlight on hover and can stay highlighted after a click. `Awake`
 * wires the enter, exit and click events of `eventTriggerComponent`, and `OnDestroy` unwires them.
 * Subclasses supply the visuals through the abstract members. Enter always highlights; exit
 * removes the highlight only when the element is not `Selected`. A click toggles `Selected` and
 * highlights on the way to true. Disabling the object always calls `UnHighlight`.
 */
using UITools;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UI
{
    public abstract class UIHighlighter : MonoBehaviour
    {
        [SerializeField]
        private EventTriggerComponent eventTriggerComponent;
        [SerializeField]
        private bool SelectOnClick = true;

        /// <summary>
        /// Holds the color to restore on unhighlight; subclasses set it in `Init`.
        /// </summary>
        protected Color DefaultColor;
        protected bool Selected;

        public abstract void Init();
        protected abstract void Highlight();
        public abstract void UnHighlight();
        public abstract void SetActiveColor(bool active);

        protected virtual void Awake()
        {
            eventTriggerComponent.OnPointerEnterAction += OnPointerEnterHandler;
            eventTriggerComponent.OnPointerExitAction += OnPointerExitHandler;
            eventTriggerComponent.OnPointerClickAction += OnPointerClickHandler;
        }

        private void OnDisable()
        {
            UnHighlight();
        }

        private void OnDestroy()
        {
            eventTriggerComponent.OnPointerEnterAction -= OnPointerEnterHandler;
            eventTriggerComponent.OnPointerExitAction -= OnPointerExitHandler;
            eventTriggerComponent.OnPointerClickAction -= OnPointerClickHandler;
        }

        private void OnPointerEnterHandler(PointerEventData eventData)
        {
            Highlight();
        }

        private void OnPointerExitHandler(PointerEventData eventData)
        {
            UnHighlightIfNotSelected();
        }

        private void OnPointerClickHandler(PointerEventData eventData)
        {
            HandleSelect();
        }

        private void UnHighlightIfNotSelected()
        {
            if (Selected)
            {
                return;
            }
            
            UnHighlight();
        }

        public void HandleSelect()
        {
            if (SelectOnClick == false)
            {
                return;
            }
            
            // Toggling off does not unhighlight at once; the highlight is removed on the next
            // pointer exit, because `Selected` is then false.
            Selected = !Selected;
            if (Selected)
            {
                Highlight();
            }
        }
    }
}
