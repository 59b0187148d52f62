/*
 * Shows and hides a tooltip through the TooltipManager singleton when the pointer enters or leaves
 * the element. Init runs only once; it reads the base delay from UIConfig and, in play mode,
 * subscribes to the EventTriggerComponent, and OnDestroy removes those handlers. Show sets
 * _displayValid and schedules ShowWithDelay with Invoke, and Hide clears that flag. A pointer that
 * leaves before the delay ends therefore cancels the display, though the Invoke still fires.
 * Locking hides a tooltip that is showing and blocks new ones.
 */
using UnityEngine;
using UI.Tooltips;
using System;
using UITools;
using Utilities;
using UnityEngine.EventSystems;

namespace UI.Tooltips
{
    [RequireComponent(typeof(EventTriggerComponent))]
    public class TooltipTriggerUI : MonoBehaviour
    {
        [SerializeField] private EventTriggerComponent eventTriggerComponent;
        [SerializeField] private string tooltipId;
        [SerializeField] private EToolTipCursorAnchor toolTipAnchor;
        /// <summary>
        /// Added to the configured delay; a 0.5 s delay with -0.2 gives 0.3 s.
        /// </summary>
        [SerializeField, Range(-2, 2)] private float displayDelayModifier;
        [SerializeField] private string uiElementIDFromEditor = "";

        private float _displayDelay;
        private bool _initialized;
        private string _uiElementID;
        private bool _displayValid;

        private bool _isDisplayed;
        protected bool _locked;
        
        
        
        // Take UIElementId from Inspector field
        private void Awake()
        {
            if (!string.IsNullOrEmpty(uiElementIDFromEditor))
            {
                SetId(uiElementIDFromEditor);
            }
        }
        

        /// <summary>
        /// Must be called before pointer events can show anything. If the trigger component is
        /// missing, the object is marked initialized but stays unhooked.
        /// </summary>
        public void Init()
        {
            if (_initialized)
            {
                return;
            }

            _initialized = true;
            _isDisplayed = false;
            
            // Read once, so later changes to UIConfig do not reach a trigger that is already
            // initialized.
            _displayDelay = UIConfig.Instance.tooltipDelay;

            if (Application.isPlaying)
            {
                if (eventTriggerComponent == null)
                {
                    return;
                }

                eventTriggerComponent.OnPointerEnterAction += OnPointerEnterHandler;
                eventTriggerComponent.OnPointerExitAction += OnPointerExitHandler;
            }
        }

        public void SetLocked(bool locked)
        {
            _locked = locked;
            if (locked && _isDisplayed)
            {
                Hide();
            }
        }

        public void SetTooltipID(string id)
        {
            tooltipId = id;
        }

        // PointerHandlers
        protected virtual void OnPointerExitHandler(PointerEventData eventData)
        {
            Hide();
        }

        internal void SetId(string id)
        {
            _uiElementID = id;
        }

        protected void Hide()
        {
            // The manager is asked to hide only while this trigger has a tooltip showing.
            // _displayValid is cleared in every case, which cancels any delayed show still
            // pending.
            if (MonoBehaviourSingleton<TooltipManager>.Instance && _isDisplayed)
            {
                MonoBehaviourSingleton<TooltipManager>.Instance.Hide(tooltipId, _uiElementID, gameObject.GetInstanceID());
                _isDisplayed = false;
            }

            _displayValid = false;
        }
        
        private void ShowWithDelay()
        {
            if (_displayValid && MonoBehaviourSingleton<TooltipManager>.Instance)
            {
                MonoBehaviourSingleton<TooltipManager>.Instance.Show(tooltipId, _uiElementID, toolTipAnchor, gameObject.GetInstanceID());

                _isDisplayed = true;
            }
        }

        /// <summary>
        /// Hide followed by Show re-schedules the tooltip after the full delay rather than showing
        /// it immediately.
        /// </summary>
        public void RefreshIfDisplayed()
        {
            if (_isDisplayed)
            {
                Hide();

                Show();
            }
        }

        protected virtual void OnPointerEnterHandler(PointerEventData eventData)
        {
            Show();
        }
        
        /// <summary>
        /// Each call queues another Invoke. ShowWithDelay checks _displayValid only when it fires,
        /// so only the flag's value at that moment counts.
        /// </summary>
        protected virtual void Show()
        {
            if (_locked)
            {
                return;
            }

            _displayValid = true;

            Invoke(nameof(ShowWithDelay), _displayDelay + displayDelayModifier);
        }

        // Unity Method

        private void OnDisable()
        {
            // Disabling the object hides any tooltip this trigger is showing and cancels a pending
            // one.
            Hide();
        }

        public void SetState(bool state)
        {
            eventTriggerComponent.enabled = state;
        }

        private void OnDestroy()
        {
            if (Application.isPlaying)
            {
                if (eventTriggerComponent == null)
                {
                    return;
                }

                eventTriggerComponent.OnPointerEnterAction -= OnPointerEnterHandler;
                eventTriggerComponent.OnPointerExitAction -= OnPointerExitHandler;
            }
        }

        protected virtual void OnValidate()
        {
        }


    }
}
