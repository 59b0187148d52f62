// Stand-in for Unity's RuntimeInitializeOnLoadMethodAttribute: marks static methods to run when the game starts.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
    }
}
