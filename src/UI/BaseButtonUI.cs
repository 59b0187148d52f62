/*
 * Turns the callbacks of an EventTriggerComponent into parameterless C# events, so listeners never
 * see the PointerEventData. Awake subscribes the four protected handlers to the trigger, and each
 * handler raises one public event. Subclasses override those handlers or the empty highlight and
 * activation hooks to add behaviour.
 */
using System;
using UITools;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// RequireComponent only makes sure the component exists; the serialized eventTrigger field
    /// must still be assigned, because Awake dereferences it directly.
    /// </summary>
    [RequireComponent(typeof(EventTriggerComponent))] 
    public abstract class BaseButtonUI : MonoBehaviour, IPointerEventCallbacks
    {
        [SerializeField] protected EventTriggerComponent eventTrigger;
        [SerializeField] protected Image buttonImage;
        
        public event Action PointerEnter;
        public event Action PointerExit;
        public event Action PointerDown;

        protected virtual void Awake()
        {
            eventTrigger.OnPointerEnterAction += OnPointerEnter;
            eventTrigger.OnPointerExitAction += OnPointerExit;
            eventTrigger.OnPointerClickAction += OnPointerClick;
            eventTrigger.OnPointerDownAction += OnPointerDown;
        }

        protected virtual void OnPointerEnter(PointerEventData eventData)
        {
            PointerEnter?.Invoke();
        }

        protected virtual void OnPointerExit(PointerEventData eventData)
        {
            PointerExit?.Invoke();
        }
        
        protected virtual void OnPointerDown(PointerEventData eventData)
        {
            PointerDown?.Invoke();
        }
        
        protected virtual void OnPointerClick(PointerEventData eventData)
        {
            PointerDown?.Invoke();
        }

        /// <summary>
        /// Assigning null instead of unsubscribing removes every handler on the trigger, including
        /// handlers added by other objects.
        /// </summary>
        protected virtual void Destroy()
        {
            eventTrigger.OnPointerEnterAction = null;
            eventTrigger.OnPointerExitAction = null;
            eventTrigger.OnPointerDownAction = null;
            eventTrigger.OnPointerClickAction = null;
        }

        /// <summary>
        /// Routes Unity's destroy message into the overridable Destroy hook, so subclasses can
        /// extend the cleanup.
        /// </summary>
        private void OnDestroy()
        {
            Destroy();
        }

        public virtual void SetSprite(Sprite sprite)
        {
            buttonImage.sprite = sprite;
        }

        protected virtual void Highlight()
        {
        }

        protected virtual void Unhighlight()
        {
        }
        
        public virtual void Activate()
        {
        }

        public virtual void Deactivate()
        {
        }
    }
}
