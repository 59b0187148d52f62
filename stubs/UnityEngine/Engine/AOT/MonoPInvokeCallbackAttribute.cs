// Stand-in for Unity's AOT.MonoPInvokeCallbackAttribute: marks native callbacks; marks only.
using System;

namespace AOT
{
    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type)
        {
        }
    }
}
