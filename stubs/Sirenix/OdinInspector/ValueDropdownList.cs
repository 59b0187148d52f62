// Stand-in for Odin Inspector's ValueDropdownList<T>: a list of labelled dropdown values.
using System.Collections.Generic;

namespace Sirenix.OdinInspector
{
    public class ValueDropdownList<T> : List<ValueDropdownItem<T>>
    {
        public void Add(string text, T value)
        {
            Add(new ValueDropdownItem<T>(text, value));
        }
    }
}
