// Stand-in for Odin Inspector's ShowIfAttribute: an editor hint naming the member that decides whether a field is shown; it only holds the name.
using System;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class ShowIfAttribute : Attribute
    {
        public string Condition;

        public ShowIfAttribute(string condition)
        {
            Condition = condition;
        }
    }
}
