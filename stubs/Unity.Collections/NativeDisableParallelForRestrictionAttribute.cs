// Stand-in for Unity's NativeDisableParallelForRestrictionAttribute: lifts a job safety check; marks only.
using System;

namespace Unity.Collections
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class NativeDisableParallelForRestrictionAttribute : Attribute
    {
    }
}
