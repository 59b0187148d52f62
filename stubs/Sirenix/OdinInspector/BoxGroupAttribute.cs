// Stand-in for Odin Inspector's BoxGroupAttribute: an editor grouping of fields in a box; it only holds the group name.
using System;

namespace Sirenix.OdinInspector
{
    public class BoxGroupAttribute : Attribute
    {
        public string GroupName;

        public BoxGroupAttribute(string groupName)
        {
            GroupName = groupName;
        }
    }
}
