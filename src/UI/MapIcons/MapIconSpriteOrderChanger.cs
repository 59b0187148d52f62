/*
 * Controls the sorting order of an icon's three sprite layers so a hovered icon can be brought to
 * the front and later sent back. Awake records the prefab's orders as the in-front set and
 * forwards pointer events from the required EventTriggerComponent to the PointerEnter and
 * PointerExit events. SetDefaultOrder then offsets all three orders and stores the result as the
 * default set. Show restores the in-front orders and enables the icon sprite; Hide disables the
 * sprite and restores the defaults.
 */
using System;
using UITools;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UI.MapIcons
{
    [RequireComponent(typeof(EventTriggerComponent))]
    public class MapIconSpriteOrderChanger : MonoBehaviour,IMapIconOrderChanger
    {
        public event Action<IMapIconOrderChanger> PointerEnter;
        public event Action<IMapIconOrderChanger> PointerExit;

        public bool Hidden { get; private set; }

        [SerializeField] private SpriteRenderer backgroundRenderer;
        [SerializeField] private SpriteRenderer outlineRenderer;
        [SerializeField] private SpriteRenderer iconRenderer;
        [SerializeField] private Collider iconCollider;

        private EventTriggerComponent _eventTrigger;
        private IconSpritesOrderData _defaulOrder;
        private IconSpritesOrderData _inFrontOrder;

        /// <summary>
        /// Also decides in Awake whether the collider is enabled, so with this false the icon gets
        /// no hits through that collider.
        /// </summary>
        public bool useOrderChange;

        

        private void Awake()
        {
            // Captured before any SetDefaultOrder offset, so the in-front orders are the prefab's
            // own values.
            _inFrontOrder = new IconSpritesOrderData(
                backgroundRenderer.sortingOrder,
                outlineRenderer.sortingOrder,
                iconRenderer.sortingOrder);
                
            _eventTrigger = GetComponent<EventTriggerComponent>();
            
            _eventTrigger.OnPointerEnterAction += OnPointerEnter;
            _eventTrigger.OnPointerExitAction += OnPointerExit;

            iconCollider.enabled = useOrderChange;
        }

        protected virtual void OnPointerEnter(PointerEventData eventData)
        {
            PointerEnter?.Invoke(this);
        }

        protected virtual void OnPointerExit(PointerEventData eventData)
        {
            PointerExit?.Invoke(this);
        }

        public void Show()
        {
            Hidden = false;
            backgroundRenderer.sortingOrder = _inFrontOrder.backgroundOrder;
            outlineRenderer.sortingOrder = _inFrontOrder.outlineOrder;
            iconRenderer.sortingOrder = _inFrontOrder.iconOrder;
            iconRenderer.enabled = true;
        }

        public void ShowIcon()
        {
            iconRenderer.enabled = true;
        }
        
        /// <summary>
        /// The offset is added to the current values, so repeated calls accumulate. Prefab orders
        /// 10/11/12 with order -5 give 5/6/7 as the default set, while Show still returns to
        /// 10/11/12. Only a call with last set to true keeps the icon sprite visible and leaves
        /// Hidden false.
        /// </summary>
        public void SetDefaultOrder(int order, bool last = false)
        {
            if (!last)
            {
                iconRenderer.enabled = false;
            }
            
            backgroundRenderer.sortingOrder += order;
            outlineRenderer.sortingOrder += order;
            iconRenderer.sortingOrder += order;
            
            _defaulOrder = new IconSpritesOrderData(
                backgroundRenderer.sortingOrder,
                outlineRenderer.sortingOrder,
                iconRenderer.sortingOrder);

            Hidden = !last;
        }

        public void Hide()
        {
            Hidden = true;
            iconRenderer.enabled = false;
            ResetOrder();
        }

        public void HideIcon()
        {
            iconRenderer.enabled = false;
        }

        public void ResetOrder()
        {
            backgroundRenderer.sortingOrder = _defaulOrder.backgroundOrder;
            outlineRenderer.sortingOrder = _defaulOrder.outlineOrder;
            iconRenderer.sortingOrder = _defaulOrder.iconOrder;
        }
        
        /// <summary>
        /// Unity does not call a method named Destroy, so this runs only when invoked. It unhooks
        /// from the trigger and drops all subscribers.
        /// </summary>
        protected virtual void Destroy()
        {
            _eventTrigger.OnPointerEnterAction -= OnPointerEnter;
            _eventTrigger.OnPointerExitAction -= OnPointerExit;

            PointerEnter = null;
            PointerExit = null;
        }
    }

    /// <summary>
    /// Immutable snapshot of the three sorting orders, used for both the in-front and the default
    /// set.
    /// </summary>
    public struct IconSpritesOrderData
    {
        public readonly int backgroundOrder;
        public readonly int outlineOrder;
        public readonly int iconOrder;

        public IconSpritesOrderData(
            int backgroundOrder,
            int outlineOrder,
            int iconOrder)
        {
            this.backgroundOrder = backgroundOrder;
            this.outlineOrder = outlineOrder;
            this.iconOrder = iconOrder;
        }
    }
}
