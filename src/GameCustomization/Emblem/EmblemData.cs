/*
 * An emblem stored as indices: icon, icon color, background, background color.
 */
using System;

namespace GameCustomization.Emblem
{
    [Serializable]
    public struct EmblemData
    {
        public int iconID;
        public int iconColorID;
        public int backgroundID;
        public int backgroundColorID;
    }
}
