/*
 * Serializable screen mode made of width, height and refresh rate. It has a text form used for
 * storing settings, plus conversions from strings and from Unity's own Resolution.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Settings
{
    [Serializable]
    public struct Resolution : IEquatable<Resolution>
    {
        public int Width;
        public int Height;
        public int RefreshRate;

        public Resolution(int width, int height, int refreshRate)
        {
            Width = width;
            Height = height;
            RefreshRate = refreshRate;
        }

        // Pl.: 1920 x 1080 @ 60
        public override string ToString()
        {
            return $"{Width} x {Height} @ {RefreshRate}";
        }
        
        /// <summary>
        /// Drops the refresh rate, giving for example "1920 x 1080".
        /// </summary>
        public string GetShortString()
        {
            return $"{Width} x {Height}";
        }

        /// <summary>
        /// Reverses ToString. "2560 x 1440 @ 144" first splits on " x " into "2560" and "1440 @
        /// 144", then the second part splits on " @ " into "1440" and "144". Each separator needs
        /// whitespace on both sides. Any other shape or a non-integer part logs a warning and
        /// returns 1920 x 1080 @ 60 instead of throwing.
        /// </summary>
        public static explicit operator Resolution(string s)
        {
            string[] a = new string[3];
            string[] split = Regex.Split(s, "\\sx\\s");
            if (split.Length != 2)
            {
                Debug.LogWarning("Resolution parsing failed for " + s);
                return new Resolution(1920,1080,60);
            }
            a[0] = split[0];
            split = Regex.Split(split[1],"\\s@\\s");
            if (split.Length != 2)
            {
                Debug.LogWarning("Resolution parsing failed for " + s);
                return new Resolution(1920, 1080, 60);
            }
            a[1] = split[0];
            a[2] = split[1];
            if(a.Length == 3 && int.TryParse(a[0], out var width) && int.TryParse(a[1], out var height) && int.TryParse(a[2], out var refreshRate))
                return new Resolution(width, height, refreshRate);
            Debug.LogWarning("Resolution parsing failed for " + s);
            return new Resolution(1920, 1080, 60);
        }

        /// <summary>
        /// Implicit, so Screen.currentResolution can be compared directly with a stored Resolution.
        /// </summary>
        public static implicit operator Resolution(UnityEngine.Resolution uResolution)
        {
            return new Resolution(uResolution.width, uResolution.height, uResolution.refreshRate);
        }
        
        /// <summary>
        /// All three fields must match, so a different refresh rate alone makes two resolutions
        /// unequal.
        /// </summary>
        public bool Equals(Resolution other)
        {
            return Width == other.Width && Height == other.Height && RefreshRate == other.RefreshRate;
        }
    }
}
