// Stand-in for Opencoding's Autocomplete attribute: names the static method listing a parameter's suggested values.
using System;

namespace Opencoding.CommandHandlerSystem
{
    [AttributeUsage(AttributeTargets.Parameter)]
    public class AutocompleteAttribute : Attribute
    {
        public Type Type;
        public string MethodName;

        public AutocompleteAttribute(Type type, string methodName)
        {
            Type = type;
            MethodName = methodName;
        }
    }
}
