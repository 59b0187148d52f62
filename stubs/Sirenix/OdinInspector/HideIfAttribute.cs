// Stand-in for Odin Inspector's HideIfAttribute: an editor hint naming the member that decides whether a field is hidden; it only holds the name.
using System;

namespace Sirenix.OdinInspector
{
    public class HideIfAttribute : Attribute
    {
        public string Condition;

        public HideIfAttribute(string condition)
        {
            Condition = condition;
        }
    }
}
