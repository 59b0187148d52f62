/*
 * Plays the click path for buttonAudioType as a one-shot each time the serialized Vehicle raises
 * OnClicked, only while FmodHelper.UnityAudioDisabled is true; the vehicle reference must be set
 * before Awake subscribes.
 */
using Gameplay.Vehicles;
using UnityEngine;

namespace Audio {
    public class StaticAudioVehiclePlayer : StaticAudioPlayerBase {
        [SerializeField] private ButtonAudioType buttonAudioType;
        [SerializeField] private Vehicle vehicle;

        private void Awake() {
            SetupPath(buttonAudioType);
            vehicle.OnClicked += HandleVehicleClicked;
        }

        private void OnDestroy() {
            vehicle.OnClicked -= HandleVehicleClicked;
        }

        public void HandleVehicleClicked() {
            if (FmodHelper.UnityAudioDisabled) {
                FmodHelper.PlayOneShot(EventPath, default);
            }
        }
    }
}
