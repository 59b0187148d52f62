using System;

namespace Temp
{
    /// <summary>
    /// Marks a field whose value is an id of the named group (such as "ui_tooltip"), so tools can
    /// gather every id in use.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
    public class CollectIdAttribute : Attribute
    {
        public string Group { get; }

        public CollectIdAttribute(string group)
        {
            Group = group;
        }
    }
}
