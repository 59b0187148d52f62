using System;

namespace DialogueSystem.Runtime.Core.UI
{
    /// <summary>
    /// An answer button of the dialogue panel: the line it offers and what clicking it does.
    /// </summary>
    public class DialogueOption
    {
        private Action _onClick;

        public DialogueOption(DialogueLine line)
        {
            Line = line;
        }

        public DialogueLine Line { get; }

        public string Text => Line?.GetDialogOptionText();

        public void AssignActionToBtn(Action onClick)
        {
            _onClick = onClick;
        }

        public void Click()
        {
            _onClick?.Invoke();
        }
    }
}
