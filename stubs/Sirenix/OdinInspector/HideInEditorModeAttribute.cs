// Stand-in for Odin Inspector's HideInEditorModeAttribute: an editor hint hiding a member outside play mode; it holds nothing.
using System;

namespace Sirenix.OdinInspector
{
    public class HideInEditorModeAttribute : Attribute
    {
    }
}
