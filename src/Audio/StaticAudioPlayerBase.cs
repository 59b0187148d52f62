/*
 * Shared base for the static audio players: it maps a ButtonAudioType to an FMOD event path and
 * stores it in fields that subclasses pass to FmodHelper.PlayOneShot, along with a fixed highlight
 * path. Each subclass calls SetupPath before its handlers can fire, so both fields are filled
 * before any sound plays.
 */
using UnityEngine;

namespace Audio {
    public abstract class StaticAudioPlayerBase : MonoBehaviour {
        private const string RegularClickPath = "UI/UI_Click";
        private const string ReturnClickPath = "UI/UI_Return";
        private const string ApplyClickPath = "UI/UI_Apply";
        private const string WrongClickPath = "UI/UI_Wrong";
        private const string HighlightClickPath = "UI/UI_Higlight";
        private const string InterfaceClickPath = "UI/UI_InterfaceClick";
        private const string CityButtonClickPath = "UI/UI_CityButtonClick";
        private const string AdaptingHighlightPath = "UI/UI_AdaptingHighlight";

        /// <summary>
        /// Click or trigger event path for the chosen type; null until SetupPath assigns it.
        /// </summary>
        protected string EventPath;
        protected string HighlightEventPath;

        /// <summary>
        /// HighlightEventPath is set on every call, whatever the type. A type that matches no case
        /// below leaves EventPath unchanged, so it stays null if SetupPath never matched before.
        /// </summary>
        protected void SetupPath(ButtonAudioType buttonAudioType) {
            HighlightEventPath = FmodHelper.GetEventPath(HighlightClickPath);

            switch (buttonAudioType) {
                case ButtonAudioType.Regular:
                    EventPath = FmodHelper.GetEventPath(RegularClickPath);
                    break;

                case ButtonAudioType.Return:
                    EventPath = FmodHelper.GetEventPath(ReturnClickPath);
                    break;

                case ButtonAudioType.Apply:
                    EventPath = FmodHelper.GetEventPath(ApplyClickPath);
                    break;

                case ButtonAudioType.Wrong:
                    EventPath = FmodHelper.GetEventPath(WrongClickPath);
                    break;

                case ButtonAudioType.Highlight:
                    EventPath = FmodHelper.GetEventPath(HighlightClickPath);
                    break;

                case ButtonAudioType.InterfaceClick:
                    EventPath = FmodHelper.GetEventPath(InterfaceClickPath);
                    break;

                case ButtonAudioType.CitySelection:
                    EventPath = FmodHelper.GetEventPath(CityButtonClickPath);
                    break;

                case ButtonAudioType.AdaptingHighlight:
                    EventPath = FmodHelper.GetEventPath(AdaptingHighlightPath);
                    break;
            }
        }
    }
}
