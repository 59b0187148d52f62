// Stand-in for Unity's ColorUtility: parses HTML colour strings (#RGB, #RGBA, #RRGGBB, #RRGGBBAA and colour names).
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public static class ColorUtility
    {
        private static readonly Dictionary<string, Color> Names = new Dictionary<string, Color>
        {
            { "red", Color.red }, { "cyan", Color.cyan }, { "blue", Color.blue }, { "darkblue", new Color(0f, 0f, 160f / 255f) },
            { "lightblue", new Color(173f / 255f, 216f / 255f, 230f / 255f) }, { "purple", new Color(128f / 255f, 0f, 128f / 255f) },
            { "yellow", Color.yellow }, { "lime", Color.green }, { "fuchsia", Color.magenta }, { "magenta", Color.magenta },
            { "white", Color.white }, { "silver", new Color(192f / 255f, 192f / 255f, 192f / 255f) }, { "grey", Color.grey },
            { "gray", Color.grey }, { "black", Color.black }, { "orange", new Color(1f, 165f / 255f, 0f) },
            { "brown", new Color(165f / 255f, 42f / 255f, 42f / 255f) }, { "maroon", new Color(128f / 255f, 0f, 0f) },
            { "green", new Color(0f, 128f / 255f, 0f) }, { "olive", new Color(128f / 255f, 128f / 255f, 0f) },
            { "navy", new Color(0f, 0f, 128f / 255f) }, { "teal", new Color(0f, 128f / 255f, 128f / 255f) },
            { "aqua", Color.cyan }
        };

        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(0f, 0f, 0f, 1f);
            if (string.IsNullOrEmpty(htmlString))
            {
                return false;
            }

            if (htmlString[0] != '#')
            {
                return Names.TryGetValue(htmlString.ToLowerInvariant(), out color);
            }

            string hex = htmlString.Substring(1);
            if (!uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint v))
            {
                return false;
            }

            switch (hex.Length)
            {
                case 3:
                case 4:
                    bool hasAlpha3 = hex.Length == 4;
                    int shift = hasAlpha3 ? 12 : 8;
                    color = new Color(Nibble(v, shift) / 15f, Nibble(v, shift - 4) / 15f, Nibble(v, shift - 8) / 15f,
                        hasAlpha3 ? (v & 0xF) / 15f : 1f);
                    return true;
                case 6:
                    color = new Color(((v >> 16) & 0xFF) / 255f, ((v >> 8) & 0xFF) / 255f, (v & 0xFF) / 255f, 1f);
                    return true;
                case 8:
                    color = new Color(((v >> 24) & 0xFF) / 255f, ((v >> 16) & 0xFF) / 255f, ((v >> 8) & 0xFF) / 255f, (v & 0xFF) / 255f);
                    return true;
                default:
                    return false;
            }
        }

        private static uint Nibble(uint v, int shift) => (v >> shift) & 0xF;
    }
}
