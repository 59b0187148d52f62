// Stand-in for Odin Inspector's ButtonAttribute: an editor button that calls a method; it only holds the button name.
using System;

namespace Sirenix.OdinInspector
{
    public class ButtonAttribute : Attribute
    {
        public string Name;

        public ButtonAttribute(string name)
        {
            Name = name;
        }
    }
}
