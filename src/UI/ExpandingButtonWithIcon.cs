/*
 * A ButtonWithIcon that ignores clicks, selection and highlight changes while inactive. It tracks
 * the state passed to SetInteractableState and forwards that state to its icon and text
 * highlighters.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace UI
{
    public class ExpandingButtonWithIcon : ButtonWithIcon
    {
        [SerializeField] private IconHighlighter _iconHighlighter;
        [SerializeField] private TextHighlighter _textHighlighter;

        private bool _isActive;
        
        public override void SetInteractableState(bool state)
        {
            base.SetInteractableState(state);

            // The event trigger stays enabled even when state is false, so pointer events still
            // reach the handlers below, which then filter on _isActive.
            eventTriggerComponent.enabled = true;

            _isActive = state;
            
            _iconHighlighter.SetWorking(state);
            _textHighlighter.SetWorking(state);
        }

        protected override void OnPointerClickHandler(PointerEventData eventData)
        {
            if (_isActive)
            {
                base.OnPointerClickHandler(eventData);
                // After the base handling, OnButtonClicked is raised here as well, and only while
                // the button is active.
                OnButtonClicked?.Invoke(eventData);
            }
        }

        internal override void Select()
        {
            if (_isActive)
            {
                base.Select();
            }
        }

        internal override void UnSelect()
        {
            if (_isActive)
            {
                base.UnSelect();
            }
        }

        protected override void UnHighlight()
        {
            if (_isActive)
            {
                base.UnHighlight();
            }
        }

        protected override void Highlight()
        {
            if (_isActive)
            {
                base.Highlight();
            }
        }
    }
}
