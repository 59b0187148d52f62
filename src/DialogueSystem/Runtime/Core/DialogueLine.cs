using System;
using System.Collections.Generic;

namespace DialogueSystem.Runtime.Core
{
    /// <summary>
    /// One line of a dialogue: its id (also its text key), speaker id, text, the lines that may
    /// follow it, the functions it calls when played and the condition that lets it be offered.
    /// </summary>
    public class DialogueLine
    {
        public string _speaker;

        private string _text = string.Empty;
        private string _shownText;

        public string ID { get; set; }

        public string Text => _text;

        /// <summary>
        /// The speaker id read as a speaker type, NPC when it names none.
        /// </summary>
        public SpeakerType Speaker =>
            Enum.TryParse(_speaker, true, out SpeakerType type) && Enum.IsDefined(typeof(SpeakerType), type)
                ? type
                : SpeakerType.NPC;

        public bool IsReminder { get; set; }

        /// <summary>
        /// Ids of the lines that may follow; several lines of the player are offered as answers.
        /// </summary>
        public List<string> Next { get; } = new List<string>();

        /// <summary>
        /// Function calls, such as "StartTransmission(radio_02)", run when the line plays.
        /// </summary>
        public List<string> Actions { get; } = new List<string>();

        /// <summary>
        /// The function calls run when the line plays, as one text; null when there are none.
        /// </summary>
        public string ActionOnEnd => Actions.Count == 0 ? null : string.Join(";", Actions);

        /// <summary>
        /// A function call that must return true for the line to be played or offered; empty when
        /// the line always can be.
        /// </summary>
        public string Condition { get; set; }

        public void Initialize(string text)
        {
            _text = text ?? string.Empty;
            _shownText = null;
        }

        /// <summary>
        /// The text as shown, after the dialogue's patterns replaced their tokens.
        /// </summary>
        public void SetShownText(string text)
        {
            _shownText = text;
        }

        public string GetText()
        {
            return _shownText ?? _text;
        }

        public string GetTextWithDash()
        {
            return "- " + GetText();
        }

        public string GetDialogOptionText()
        {
            return GetText();
        }

        /// <summary>
        /// True for the player's side of the radio: the player, the dispatcher and the communicator.
        /// </summary>
        public bool IsSpeakerOperator()
        {
            SpeakerType speaker = Speaker;
            return speaker == SpeakerType.Main || speaker == SpeakerType.Dispatcher || speaker == SpeakerType.Communicator;
        }
    }
}
