/*
 * Plays UI sounds for an EventTriggerComponent on the same object. Awake resolves the event paths
 * through the base SetupPath and then subscribes to pointer-down and pointer-enter. A pointer-down
 * plays the click path chosen by buttonAudioType, but only while FmodHelper.UnityAudioDisabled is
 * true. A pointer-enter plays the shared highlight path whenever shouldPlayHighlight is set.
 */
using UITools;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Audio {
    [RequireComponent(typeof(EventTriggerComponent))]
    public class StaticAudioEventTriggerPlayer : StaticAudioPlayerBase {
        [SerializeField] private ButtonAudioType buttonAudioType;
        /// <summary>
        /// When false, pointer-enter plays nothing.
        /// </summary>
        [SerializeField] private bool shouldPlayHighlight;
        private EventTriggerComponent _eventTriggerComponent;

        private void Awake() {
            SetupPath(buttonAudioType);
            _eventTriggerComponent = GetComponent<EventTriggerComponent>();
            _eventTriggerComponent.OnPointerDownAction += HandleButtonClick;
            _eventTriggerComponent.OnPointerEnterAction += HandlePointerEnter;
        }

        private void OnDestroy() {
            _eventTriggerComponent.OnPointerDownAction -= HandleButtonClick;
        }

        private void HandleButtonClick(PointerEventData pointerEventData) {
            if (FmodHelper.UnityAudioDisabled) {
                FmodHelper.PlayOneShot(EventPath, default);
            }
        }

        private void HandlePointerEnter(PointerEventData eventData) {
            if (shouldPlayHighlight) {
                FmodHelper.PlayOneShot(HighlightEventPath, default);
            }
        }
    }
}
