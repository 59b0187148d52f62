/*
 * Plays the click path for buttonAudioType whenever the Toggle on the same object changes value,
 * in either direction, only while FmodHelper.UnityAudioDisabled is true.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Audio {
    public class StaticAudioTogglePlayer : StaticAudioPlayerBase {
        [SerializeField] private ButtonAudioType buttonAudioType;
        private Toggle _toggle;

        private void Awake() {
            SetupPath(buttonAudioType);
            _toggle = GetComponent<Toggle>();
            _toggle.onValueChanged.AddListener(HandleToggleValueChanged);
        }

        private void OnDestroy() {
            _toggle.onValueChanged.RemoveListener(HandleToggleValueChanged);
        }

        /// <summary>
        /// The new value is ignored, so switching on and switching off sound the same.
        /// </summary>
        private void HandleToggleValueChanged(bool value) {
            if (FmodHelper.UnityAudioDisabled) {
                FmodHelper.PlayOneShot(EventPath, default);
            }
        }
    }
}
