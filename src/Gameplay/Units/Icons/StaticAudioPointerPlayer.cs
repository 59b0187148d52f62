/*
 * Plays a button sound when a pointer's clickable object reports a primary release. The event path
 * comes from the serialized audio type, and the clickable can be set in the Inspector or passed in
 * later.
 */
namespace Gameplay.Units.Icons
{
    using Audio;
    using GameInput;
    using GameInput.Interfaces;
    using UnityEngine;
    using Utilities;

    public class StaticAudioPointerPlayer : StaticAudioPlayerBase
    {
        [SerializeField]
        private ButtonAudioType buttonAudioType;
        [SerializeField]
        private ClickableMonoBehaviour clickableMonoBehaviour;

        private void Awake()
        {
            SetupPath(buttonAudioType);

            if (clickableMonoBehaviour != null)
            {
                SetClickableMonoBehaviour(clickableMonoBehaviour);
            }
        }

        public void SetClickableMonoBehaviour(ClickableMonoBehaviour clickable)
        {
            clickableMonoBehaviour = clickable;
            clickable.AddOnReleasedPrimaryAction(HandleButtonClick);
        }

        public void HandleButtonClick(ICursor cursor)
        {
            // The one-shot plays at the world origin, and only while FmodHelper.UnityAudioDisabled
            // is true; otherwise a click plays nothing.
            if (FmodHelper.UnityAudioDisabled)
            {
                FmodHelper.PlayOneShot(EventPath, default(Vector3));
            }
        }
    }
}
