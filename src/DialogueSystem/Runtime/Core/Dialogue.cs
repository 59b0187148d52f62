using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Language;
using UnityEngine;
using Random = UnityEngine.Random;

namespace DialogueSystem.Runtime.Core
{
    /// <summary>
    /// A dialogue read from an XML file: a root element (id, graphic, marker, pinAction attributes)
    /// holding one "dialog" element per line (id, speaker, next, action, condition, reminder
    /// attributes). The first non-reminder line starts the dialogue; a line's text is the
    /// translation of its id, or the element's own text when there is none.
    /// </summary>
    public class Dialogue
    {
        public const string LineElement = "dialog";

        private readonly Dictionary<string, DialogueLine> _lines = new Dictionary<string, DialogueLine>();
        private readonly List<DialogueLine> _reminders = new List<DialogueLine>();
        private readonly List<string> _lineIds = new List<string>();

        public string ID { get; private set; }

        public string GraphicID { get; private set; }

        public string MarkerIdToCenterCamOnStart { get; private set; }

        public string ActionIdOnClickPin { get; private set; }

        public DialogueLine FirstLine { get; private set; }

        public int RemindersCount => _reminders.Count;

        public IReadOnlyList<string> LineIds => _lineIds;

        public DialogueLine GetLine(string id)
        {
            return id != null && _lines.TryGetValue(id, out DialogueLine line) ? line : null;
        }

        public DialogueLine GetRandomReminder()
        {
            return _reminders.Count == 0 ? null : _reminders[Random.Range(0, _reminders.Count)];
        }

        /// <summary>
        /// Fills the dialogue from its XML root; the id falls back to the given one.
        /// </summary>
        public virtual void Read(XElement root, string fallbackId)
        {
            ID = Attribute(root, "id") ?? fallbackId;
            GraphicID = Attribute(root, "graphic");
            MarkerIdToCenterCamOnStart = Attribute(root, "marker");
            ActionIdOnClickPin = Attribute(root, "pinAction");

            foreach (XElement element in root.Descendants(LineElement))
            {
                DialogueLine line = ReadLine(element);
                if (line.ID == null || _lines.ContainsKey(line.ID))
                {
                    throw new InvalidDataException($"Dialogue {ID}: a line has no id or a repeated one");
                }

                _lines.Add(line.ID, line);
                _lineIds.Add(line.ID);
                if (line.IsReminder)
                {
                    _reminders.Add(line);
                }
                else if (FirstLine == null)
                {
                    FirstLine = line;
                }
            }

            if (FirstLine == null)
            {
                throw new InvalidDataException($"Dialogue {ID} has no line");
            }
        }

        private static DialogueLine ReadLine(XElement element)
        {
            var line = new DialogueLine
            {
                ID = Attribute(element, "id"),
                _speaker = Attribute(element, "speaker") ?? string.Empty,
                IsReminder = string.Equals(Attribute(element, "reminder"), "true", StringComparison.OrdinalIgnoreCase),
                Condition = Attribute(element, "condition")
            };
            line.Next.AddRange(Split(Attribute(element, "next"), ','));
            line.Actions.AddRange(Split(Attribute(element, "action"), ';'));

            string text = LEManager.Get(line.ID, false);
            if (text == line.ID && !string.IsNullOrWhiteSpace(element.Value))
            {
                text = element.Value.Trim();
            }

            line.Initialize(text);
            return line;
        }

        private static string Attribute(XElement element, string name)
        {
            string value = element.Attribute(name)?.Value;
            return string.IsNullOrWhiteSpace(value) ? null : value.Trim();
        }

        private static IEnumerable<string> Split(string value, char separator)
        {
            if (value == null)
            {
                yield break;
            }

            foreach (string part in value.Split(separator))
            {
                if (!string.IsNullOrWhiteSpace(part))
                {
                    yield return part.Trim();
                }
            }
        }

        /// <summary>
        /// Reads dialogue files and loads the voices of their lines.
        /// </summary>
        public class Loader
        {
            private readonly IDialogueAudioHandler _audioHandler;

            /// <summary>
            /// Line texts come from the localisation the manager holds.
            /// </summary>
            public Loader(LEManager leManager, IDialogueAudioHandler audioHandler)
            {
                _audioHandler = audioHandler;
            }

            /// <summary>
            /// Coroutine reading "folder/id.xml" into result, then loading its voices; on a missing
            /// or bad file it logs the error, calls onFail and leaves result empty.
            /// </summary>
            public IEnumerator Load<T>(string folder, string id, Result result, System.Action onFail = null)
                where T : Dialogue, new()
            {
                T dialogue = null;
                try
                {
                    dialogue = new T();
                    dialogue.Read(XDocument.Load(Path.Combine(folder, id + ".xml")).Root, id);
                }
                catch (Exception e)
                {
                    Debug.LogError($"Dialogue {id} could not be loaded: {e.Message}");
                    dialogue = null;
                }

                if (dialogue == null)
                {
                    onFail?.Invoke();
                    yield break;
                }

                result.Dialogue = dialogue;
                result.GraphicId = dialogue.GraphicID;
                if (_audioHandler != null)
                {
                    yield return _audioHandler.Load(dialogue.ID, new List<string>(dialogue.LineIds));
                }
            }

            /// <summary>
            /// What a load produced: the dialogue and its art id, both null until it succeeded.
            /// </summary>
            public class Result
            {
                public Dialogue Dialogue { get; set; }

                public string GraphicId { get; set; }
            }
        }
    }
}
