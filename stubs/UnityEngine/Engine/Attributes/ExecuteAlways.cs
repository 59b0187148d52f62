// Stand-in for Unity's ExecuteAlways: an editor hint; marks only.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ExecuteAlways : Attribute
    {
    }
}
