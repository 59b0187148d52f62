// Stand-in for Odin Inspector's ShowInInspectorAttribute: an editor hint to show a non-serialized member; it holds nothing.
using System;

namespace Sirenix.OdinInspector
{
    public class ShowInInspectorAttribute : Attribute
    {
    }
}
