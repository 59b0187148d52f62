// Stand-in for Unity's NativeDisableUnsafePtrRestrictionAttribute: lifts a job safety check; marks only.
using System;

namespace Unity.Collections.LowLevel.Unsafe
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class NativeDisableUnsafePtrRestrictionAttribute : Attribute
    {
    }
}
