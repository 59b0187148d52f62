// Stand-in for Unity's UnityEditor.MenuItem: an editor menu entry, which a player build never shows; marks only.
using System;

namespace UnityEditor
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class MenuItem : Attribute
    {
        public MenuItem(string itemName)
        {
        }

        public int priority { get; set; }
    }
}
