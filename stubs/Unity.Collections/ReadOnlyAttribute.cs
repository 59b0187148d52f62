// Stand-in for Unity's Collections ReadOnlyAttribute: marks a job field as read only; marks only.
using System;

namespace Unity.Collections
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter)]
    public sealed class ReadOnlyAttribute : Attribute
    {
    }
}
