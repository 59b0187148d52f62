/*
 * Plays the adapting-highlight sound when an assigned Structure is selected or unselected, but
 * only after GameInitializer reports the game started and only while FmodHelper.UnityAudioDisabled
 * is true.
 */
using Gameplay.Rebuilding;
using ZenjectExtensions.Installers;

namespace Audio {
    public class StaticAudioStructurePlayer : StaticAudioPlayerBase {
        private ButtonAudioType _buttonAudioType = ButtonAudioType.AdaptingHighlight;
        private Structure _structure;

        /// <summary>
        /// Does the setup that the other players do in Awake. OnDestroy unsubscribes from
        /// _structure, so this must have run before the component is destroyed.
        /// </summary>
        public void SetStructure(Structure structure) {
            SetupPath(_buttonAudioType);
            _structure = structure;
            _structure.OnSelectStructure += HandleStructureClicked;
            _structure.OnUnselectStructure += HandleStructureClicked;
        }

        private void OnDestroy() {
            _structure.OnSelectStructure -= HandleStructureClicked;
            _structure.OnUnselectStructure -= HandleStructureClicked;
        }

        private void HandleStructureClicked() {
            if (!GameInitializer.IsGameStarted) {
                return;
            }

            if (FmodHelper.UnityAudioDisabled) {
                FmodHelper.PlayOneShot(EventPath, default);
            }
        }
    }
}
