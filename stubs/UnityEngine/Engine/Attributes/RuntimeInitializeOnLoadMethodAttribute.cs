// Stand-in for Unity's RuntimeInitializeOnLoadMethodAttribute: marks static methods the host runs at start.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
    }
}
