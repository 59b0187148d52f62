/*
 * Plays the configured button sound as an FMOD one-shot whenever the serialized TileSelector
 * reports a manual selection or an unselection. The handlers are added in Awake and removed in
 * OnDestroy. The sound plays only while FmodHelper.UnityAudioDisabled is true.
 */
using Audio;
using UnityEngine;

namespace MapTiler
{
    public class TileSelectorAudioPlayer : StaticAudioPlayerBase
    {
        [SerializeField] private TileSelector tileSelector;
        [SerializeField] private ButtonAudioType buttonAudioType;
        private void Awake()
        {
            SetupPath(buttonAudioType);
            tileSelector.OnSelectManually += HandleSelectOrUnselect;
            tileSelector.OnUnselect += HandleSelectOrUnselect;
        }
        
        private void OnDestroy()
        {
            tileSelector.OnSelectManually -= HandleSelectOrUnselect;
            tileSelector.OnUnselect -= HandleSelectOrUnselect;
        }

        private void HandleSelectOrUnselect()
        {
            if (FmodHelper.UnityAudioDisabled)
            {
                FmodHelper.PlayOneShot(EventPath);
            }
        }
    }
}
