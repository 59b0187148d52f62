// Stand-in for Odin Inspector's TitleAttribute: an editor title above a field; it only holds the text.
using System;

namespace Sirenix.OdinInspector
{
    public class TitleAttribute : Attribute
    {
        public string Title;

        public TitleAttribute(string title)
        {
            Title = title;
        }
    }
}
