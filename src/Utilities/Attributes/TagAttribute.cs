/*
 * A marker attribute with no data, allowed on fields and properties.
 */
using System;

namespace Utilities.Attributes
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class TagAttribute : Attribute {}
}
