// Stand-in for Odin Inspector's ValueDropdownAttribute: an editor hint naming the member that lists a field's choices; it only holds the name.
using System;

namespace Sirenix.OdinInspector
{
    public class ValueDropdownAttribute : Attribute
    {
        public string ValuesGetter;

        public ValueDropdownAttribute(string valuesGetter)
        {
            ValuesGetter = valuesGetter;
        }
    }
}
