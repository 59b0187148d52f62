// Stand-in for Odin Inspector's LabelWidthAttribute: an editor label width; it only holds the value.
using System;

namespace Sirenix.OdinInspector
{
    public class LabelWidthAttribute : Attribute
    {
        public float Width;

        public LabelWidthAttribute(float width)
        {
            Width = width;
        }
    }
}
