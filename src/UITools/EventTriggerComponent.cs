/*
 * Exposes Unity's pointer enter, exit, down, up and click callbacks as public Action fields, so
 * other code can subscribe without writing its own handler component. Clicks also go to a static
 * action that is shared by every instance. Middle-button clicks are dropped before either action
 * is called. On Start, an assigned Image gets the configured alpha hit-test threshold.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UITools
{
    using System;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    public class EventTriggerComponent : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
    {
        public Action<PointerEventData> OnPointerEnterAction;
        public Action<PointerEventData> OnPointerExitAction;
        public Action<PointerEventData> OnPointerDownAction;
        public Action<PointerEventData> OnPointerClickAction;
        public Action<PointerEventData> OnPointerUpAction;

        /// <summary>
        /// Shared by every instance, so one subscription receives the non-middle clicks from every
        /// EventTriggerComponent.
        /// </summary>
        public static Action<PointerEventData> OnPointerClickActionStatic;
        
        [SerializeField] protected Image targetGraphic;
        [SerializeField] protected float alphaHitTestMinimumThreshold = 0.1f;
        
        private void Start()
        {
            if (targetGraphic)
            {
                // With the default of 0.1, pixels with alpha below 0.1 do not take pointer events;
                // Unity needs a readable sprite texture for this test.
                targetGraphic.alphaHitTestMinimumThreshold = alphaHitTestMinimumThreshold;
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Middle clicks return before both the instance action and the static action.
            if(eventData.button == PointerEventData.InputButton.Middle) return;
            OnPointerClickAction?.Invoke(eventData);
            OnPointerClickActionStatic?.Invoke(eventData);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            OnPointerExitAction?.Invoke(eventData);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            OnPointerEnterAction?.Invoke(eventData);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            OnPointerDownAction?.Invoke(eventData);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            OnPointerUpAction?.Invoke(eventData);
        }
    }
}
