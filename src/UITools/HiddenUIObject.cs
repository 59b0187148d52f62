/*
 * Controls whether a UI element is shown using two separate hide flags, regular and UI-layer. The
 * object stays active only while neither flag is set, and every change to a flag applies this
 * again at once. Separately, it can block clicks by turning off its GraphicRaycaster and later
 * restore the raycaster's earlier state, but only after MarkForBlockingInteraction has been
 * called.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UITools
{
    public class HiddenUIObject : UIObject
    {
        [SerializeField]
        private GraphicRaycaster graphicRaycaster;

        public bool canChangeParent = true;
        
        private bool _isRegularHidden;
        private bool _isUILayerHidden;
        private bool _isMarkedForBlockingInteraction;
        private bool _wasInteractable;
        
        /// <summary>
        /// Setting either flag calls UpdateVisibility immediately, so callers don't need to apply
        /// the change themselves.
        /// </summary>
        private bool IsRegularHidden
        {
            get => _isRegularHidden;
            set
            {
                _isRegularHidden = value;
                UpdateVisibility();
            }
        }

        private bool IsUILayerHidden
        {
            get => _isUILayerHidden;
            set
            {
                _isUILayerHidden = value;
                UpdateVisibility();
            }
        }

        public void MarkRegularHiding()
        {
            IsRegularHidden = true;
        }

        public void MarkUILayerHiding()
        {
            IsUILayerHidden = true;
        }

        public void UnmarkRegularHiding()
        {
            IsRegularHidden = false;
        }

        public void UnmarkUILayerHiding()
        {
            IsUILayerHidden = false;
        }

        public void MarkForBlockingInteraction()
        {
            _isMarkedForBlockingInteraction = true;
        }

        /// <summary>
        /// Deactivates the object without touching either flag, so the next UpdateVisibility can
        /// show it again.
        /// </summary>
        public void ForceHideElement()
        {
            gameObject.SetActive(false);
        }

        public void UpdateVisibility()
        {
            gameObject.SetActive(CanShow());
        }

        private bool CanShow()
        {
            return !IsRegularHidden && !IsUILayerHidden;
        }

        /// <summary>
        /// Saves the raycaster's enabled state before turning it off, so that UnblockInteraction
        /// can put it back.
        /// </summary>
        public virtual void BlockInteraction()
        {
            if (_isMarkedForBlockingInteraction)
            {
                _wasInteractable = graphicRaycaster.enabled;
                graphicRaycaster.enabled = false;
            }
        }

        public virtual void UnblockInteraction()
        {
            if (_isMarkedForBlockingInteraction)
            {
                graphicRaycaster.enabled = _wasInteractable;
                // Clearing the mark means every later block needs a new MarkForBlockingInteraction
                // call.
                _isMarkedForBlockingInteraction = false;
            }
        }
    }
}
