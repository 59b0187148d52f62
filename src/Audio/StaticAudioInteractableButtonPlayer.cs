/*
 * Plays the click path chosen by buttonAudioType as a one-shot each time the InteractableButton on
 * the same object raises OnClicked, only while FmodHelper.UnityAudioDisabled is true; the
 * subscription made in Awake is removed in OnDestroy.
 */
using UnityEngine;

namespace Audio {
    public class StaticAudioInteractableButtonPlayer : StaticAudioPlayerBase {
        [SerializeField] private ButtonAudioType buttonAudioType;
        private InteractableButton _button;

        private void Awake() {
            SetupPath(buttonAudioType);
            _button = GetComponent<InteractableButton>();
            _button.OnClicked += HandleButtonClick;
        }

        private void OnDestroy() {
            _button.OnClicked -= HandleButtonClick;
        }

        public void HandleButtonClick() {
            if (FmodHelper.UnityAudioDisabled) {
                FmodHelper.PlayOneShot(EventPath, default);
            }
        }
    }
}
