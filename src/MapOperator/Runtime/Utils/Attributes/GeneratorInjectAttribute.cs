using System;

namespace MapOperator.Runtime.Utils.Attributes
{
    /// <summary>
    /// Marks a generator field filled from the map generator's bindings. A generator type that is
    /// not bound is created and run first; a required service that is not bound stops the build.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class GeneratorInjectAttribute : Attribute
    {
        public bool Required { get; }

        public GeneratorInjectAttribute(bool required = true)
        {
            Required = required;
        }
    }
}
