// Stand-in for Odin Inspector's LabelTextAttribute: an editor label for a field; it only holds the text.
using System;

namespace Sirenix.OdinInspector
{
    public class LabelTextAttribute : Attribute
    {
        public string Text;

        public LabelTextAttribute(string text)
        {
            Text = text;
        }
    }
}
