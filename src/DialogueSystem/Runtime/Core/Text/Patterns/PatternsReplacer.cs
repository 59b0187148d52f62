/*
 * Holds an ordered list of text patterns and runs them one after another over a line, so each
 * pattern receives the previous one's output.
 */
using System.Collections.Generic;

namespace DialogueSystem.Runtime.Core.Text.Patterns
{
    /// <summary>
    /// Runs every added pattern over a text, in the order they were added.
    /// </summary>
    public class PatternsReplacer
    {
        private readonly List<IPattern> _patterns = new List<IPattern>();

        public void Add(IPattern pattern)
        {
            // Null and already-added patterns are skipped, so a pattern runs at most once per
            // text.
            if (pattern != null && !_patterns.Contains(pattern))
            {
                _patterns.Add(pattern);
            }
        }

        public void Remove(IPattern pattern)
        {
            _patterns.Remove(pattern);
        }

        public string Replace(string text)
        {
            // Null or empty text comes back unchanged, so patterns never see it.
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            for (int i = 0; i < _patterns.Count; i++)
            {
                text = _patterns[i].Replace(text);
            }

            return text;
        }
    }
}
