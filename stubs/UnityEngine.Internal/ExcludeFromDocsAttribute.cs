// Stand-in for Unity's ExcludeFromDocsAttribute: a documentation hint; marks only.
using System;

namespace UnityEngine.Internal
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor)]
    public sealed class ExcludeFromDocsAttribute : Attribute
    {
    }
}
