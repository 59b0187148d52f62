// Stand-in for Unity's Collections WriteOnlyAttribute: marks a job field as write only; marks only.
using System;

namespace Unity.Collections
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter)]
    public sealed class WriteOnlyAttribute : Attribute
    {
    }
}
