/*
 * Plays the click path for buttonAudioType when the pointer goes down on a slider handle, only
 * while FmodHelper.UnityAudioDisabled is true.
 */
using UITools;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Audio {
    public class StaticAudioSliderPlayer : StaticAudioPlayerBase {
        [SerializeField] private ButtonAudioType buttonAudioType;
        /// <summary>
        /// Assigned in the inspector rather than looked up, so it can sit on the handle object
        /// instead of this one; it must be set before Awake subscribes to it.
        /// </summary>
        [SerializeField] private EventTriggerComponent handleEventTrigger;

        private void Awake() {
            SetupPath(buttonAudioType);
            handleEventTrigger.OnPointerDownAction += HandlePointerDown;
        }

        private void OnDestroy() {
            handleEventTrigger.OnPointerDownAction -= HandlePointerDown;
        }

        private void HandlePointerDown(PointerEventData data) {
            if (FmodHelper.UnityAudioDisabled) {
                FmodHelper.PlayOneShot(EventPath, default);
            }
        }
    }
}
