/*
 * Holds one line of a transmission log entry: who spoke, the text, and optional flags for a map
 * position and for selecting. It is built from a radio message or a dialogue line, and
 * VisualLogDialogueLine reads it when the log is drawn.
 */
using DialogueSystem.Runtime.Core;
using Newtonsoft.Json;
using ScriptableObjectScripts.Radio;
using UnityEngine;

namespace UI.TransmissionLogLogic
{
    [System.Serializable]
    public class LogDialogueLineData
    {
        /// <summary>
        /// JsonProperty on these private-setter properties lets Newtonsoft.Json write them back on
        /// load through the empty constructor below.
        /// </summary>
        [JsonProperty] public SpeakerType Speaker { get; private set; }
        [JsonProperty] public string TextToShow { get; private set; }
        [JsonProperty] public bool ShouldShowPosition { get; private set; }
        [JsonProperty] public Vector3 PositionToShow { get; private set; }

        [JsonProperty] public bool ShouldSelect { get; private set; }

        [JsonConstructor]
        public LogDialogueLineData()
        {
        }

        public LogDialogueLineData(RadioTellingInfo radioTellingInfo)
        {
            SetSpeaker(SpeakerType.NPC);
            TextToShow = radioTellingInfo.ModifiedMessage;
        }

        public LogDialogueLineData(DialogueLine dialogueLine)
        {
            SetSpeaker(dialogueLine.Speaker);
            TextToShow = dialogueLine.GetTextWithDash();
        }

        public void SetSpeaker(SpeakerType speaker)
        {
            Speaker = speaker;
        }

        public void SetTextToShow(string textToShow)
        {
            TextToShow = textToShow;
        }

        /// <summary>
        /// The position and select flags stay false unless these methods are called, and a line
        /// with either flag gets a clickable, hover-highlighted row.
        /// </summary>
        public void AddPositionToShow(Vector3 positionToShow)
        {
            ShouldShowPosition = true;
            PositionToShow = positionToShow;
        }

        public void AddSelecting()
        {
            ShouldSelect = true;
        }
    }
}
