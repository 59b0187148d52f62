/*
 * Reveals text by a character count that grows with frame time, and reports each change of shown
 * text and the end of printing through events. Print starts a text, Tick advances it, and
 * InterruptPrint or an instant print jumps to the full text.
 */
using System;

namespace DialogueSystem.Runtime.Core.UI.Text
{
    /// <summary>
    /// Reveals a text a few characters at a time, or at once; the panel advances it every frame.
    /// </summary>
    public class TextPrinter
    {
        public const float CharactersPerSecond = 40f;

        private float _shownCharacters;
        private float _speed = 1f;

        public event Action<string> OnTextChanged;

        public event Action OnPrintFinished;

        public string FullText { get; private set; } = string.Empty;

        public string ShownText { get; private set; } = string.Empty;

        public bool IsPrinting { get; private set; }

        public void Print(string text, float speed = 1f, bool animate = true)
        {
            FullText = text ?? string.Empty;
            // A zero or negative speed falls back to normal speed.
            _speed = speed > 0f ? speed : 1f;
            _shownCharacters = 0f;
            // Empty text, or animate set to false, finishes at once, so OnPrintFinished fires
            // before Print returns.
            IsPrinting = animate && FullText.Length > 0;
            if (IsPrinting)
            {
                Show(string.Empty);
            }
            else
            {
                Finish();
            }
        }

        /// <summary>
        /// Shows the rest of the text at once.
        /// </summary>
        public void InterruptPrint()
        {
            if (IsPrinting)
            {
                // Only a running print is finished, so OnPrintFinished is not raised a second
                // time.
                Finish();
            }
        }

        public void Clear()
        {
            FullText = string.Empty;
            IsPrinting = false;
            Show(string.Empty);
        }

        public void Tick(float deltaTime)
        {
            if (!IsPrinting)
            {
                return;
            }

            // At speed 1 and a 0.02 s frame, 0.8 characters are added; the count is floored on
            // display, so a 100-character text takes 2.5 s.
            _shownCharacters += deltaTime * CharactersPerSecond * _speed;
            if (_shownCharacters >= FullText.Length)
            {
                Finish();
            }
            else
            {
                Show(FullText.Substring(0, (int) _shownCharacters));
            }
        }

        private void Finish()
        {
            IsPrinting = false;
            Show(FullText);
            OnPrintFinished?.Invoke();
        }

        private void Show(string text)
        {
            // Frames that reveal no new character pass the same substring, so the event fires only
            // on an actual change.
            if (ShownText == text)
            {
                return;
            }

            ShownText = text;
            OnTextChanged?.Invoke(text);
        }
    }
}
