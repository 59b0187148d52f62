// Stand-in for TextMeshPro's TMP_Text: holds text, font settings and colour, and estimates the preferred size of a text.
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        private const float CharWidth = 0.5f;
        private const float LineHeight = 1.2f;

        public virtual string text { get; set; } = string.Empty;

        public TMP_FontAsset font { get; set; }

        public float fontSize { get; set; } = 36f;

        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;

        public float alpha
        {
            get { return color.a; }
            set
            {
                var c = color;
                c.a = value;
                color = c;
            }
        }

        public Vector2 GetPreferredValues(string text)
        {
            return GetPreferredValues(text, 0f, 0f);
        }

        // Estimated from the character count: half the font size a character, 1.2 times it a line,
        // wrapping at a positive width.
        public Vector2 GetPreferredValues(string text, float width, float height)
        {
            var plain = Regex.Replace(text ?? string.Empty, "<[^>]*>", string.Empty);
            float lineWidth = 0f;
            int lines = 0;
            foreach (var line in plain.Split('\n'))
            {
                float w = line.Length * fontSize * CharWidth;
                int wrapped = width > 0f && w > width ? (int)Math.Ceiling(w / width) : 1;
                lines += wrapped;
                lineWidth = Math.Max(lineWidth, wrapped > 1 ? width : w);
            }
            return new Vector2(lineWidth, lines * fontSize * LineHeight);
        }
    }
}
