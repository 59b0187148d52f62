/*
 * Makes a button open a decision popup saying the feature is unavailable. The component also runs
 * in the editor, and there Awake writes this object's installer into its GameObjectContext. That
 * way the context built at runtime uses the installer, and the popup controller arrives through
 * Zenject injection. In play mode, Start subscribes to the click event and OnDestroy removes the
 * handler. Setting ignorePreAlpha turns the popup off.
 */
using System.Collections.Generic;
using DecisionPopup;
using UITools;
using UnityEngine;
using Zenject;

namespace Scripts.UI.Buttons
{
    [ExecuteAlways]
    [RequireComponent(typeof(EventTriggerComponent))]
    [RequireComponent(typeof(NotAvailableBtnWithPopupInstaller))]
    [RequireComponent(typeof(GameObjectContext))]
    public class NotAvailableBtnWithPopup : MonoBehaviour
    {
        [SerializeField] 
        private bool ignorePreAlpha;
        [Inject]
        private DecisionPopupController _decisionPopupController;

        private EventTriggerComponent _eventTriggerComponent;

        private void Awake()
        {
            if (!Application.IsPlaying(gameObject))
            {
                var gameObjectContext = GetComponent<GameObjectContext>();
                // Replaces any installers already listed on the context.
                gameObjectContext.Installers = new List<MonoInstaller>()
                {
                    GetComponent<NotAvailableBtnWithPopupInstaller>()
                };
            }
        }

        private void Start()
        {
            // Start also runs in edit mode because of ExecuteAlways, so the click handler is
            // attached only while playing.
            if (Application.isPlaying)
            {
                _eventTriggerComponent = GetComponent<EventTriggerComponent>();
                _eventTriggerComponent.OnPointerClickAction += OnClick;
            }
        }

        private void OnDestroy()
        {
            // The reference is null when Start never subscribed, as happens in edit mode.
            if (_eventTriggerComponent != null)
            {
                _eventTriggerComponent.OnPointerClickAction -= OnClick;
            }
        }

        private void OnClick(UnityEngine.EventSystems.PointerEventData obj)
        {
            ShowNotAvailableInThisVersionPopup();
        }

        private void ShowNotAvailableInThisVersionPopup()
        {
            if (!ignorePreAlpha)
            {
                // Shows the message with one button setting that uses the "Code.popup_ok" key and
                // a null second argument.
                _decisionPopupController.Show(
                    TranslationHelper.NotAvailableInVS,
                    new PopupButtonSettings("Code.popup_ok", null),
                    null,
                    "Not_Avaiable_VS"
                );
            }
        }
    }
}
