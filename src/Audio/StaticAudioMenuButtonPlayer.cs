/*
 * Adds click and highlight sounds to a MenuButton on the same object, always with the
 * InterfaceClick path, so it needs no serialized type. The button's onClick plays the click path
 * and OnHighlighted plays the highlight path, each only while FmodHelper.UnityAudioDisabled is
 * true. Both listeners are removed in OnDestroy.
 */
using UI.EscMenu;

namespace Audio {
    public class StaticAudioMenuButtonPlayer : StaticAudioPlayerBase {
        private MenuButton _menuButton;

        private void Awake() {
            SetupPath(ButtonAudioType.InterfaceClick);
            _menuButton = GetComponent<MenuButton>();
            _menuButton.Button.onClick.AddListener(HandleButtonClick);
            _menuButton.OnHighlighted += HandleHighlighted;
        }

        private void OnDestroy() {
            _menuButton.Button.onClick.RemoveListener(HandleButtonClick);
            _menuButton.OnHighlighted -= HandleHighlighted;
        }

        private void HandleButtonClick() {
            if (FmodHelper.UnityAudioDisabled) {
                FmodHelper.PlayOneShot(EventPath, default);
            }
        }

        private void HandleHighlighted() {
            if (FmodHelper.UnityAudioDisabled) {
                FmodHelper.PlayOneShot(HighlightEventPath, default);
            }
        }
    }
}
