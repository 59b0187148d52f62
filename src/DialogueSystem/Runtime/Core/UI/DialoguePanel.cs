/*
 * Unity component that owns the line printer and the list of answer options. Each frame it
 * advances the printer, and the answer buttons count as visible only while options exist.
 */
using System.Collections.Generic;
using DialogueSystem.Runtime.Core.UI.Text;
using UnityEngine;

namespace DialogueSystem.Runtime.Core.UI
{
    /// <summary>
    /// The dialogue window: the printed line text and the answer buttons.
    /// </summary>
    public class DialoguePanel : MonoBehaviour
    {
        private readonly List<DialogueOption> _options = new List<DialogueOption>();

        public TextPrinter TextPrinter { get; } = new TextPrinter();

        public IReadOnlyList<DialogueOption> Options => _options;

        public bool AnswersVisible { get; private set; }

        public DialogueOption CreateDialogueOptionObject(DialogueLine line)
        {
            var option = new DialogueOption(line);
            _options.Add(option);
            return option;
        }

        public void ClearDialogOptions()
        {
            _options.Clear();
            AnswersVisible = false;
        }

        public void ShowAnswersButtons()
        {
            // Showing with no options leaves the answers hidden.
            AnswersVisible = _options.Count > 0;
        }

        public void HideAnswersButtons()
        {
            AnswersVisible = false;
        }

        public void Clear()
        {
            TextPrinter.Clear();
            // Clearing also empties the shown text, which raises the printer's text-changed event
            // if any text was shown.
            ClearDialogOptions();
        }

        private void Update()
        {
            // Scaled frame time drives the reveal, so printing stalls while the time scale is
            // zero.
            TextPrinter.Tick(Time.deltaTime);
        }
    }
}
