using System;

namespace MapOperator.Runtime.Utils.Attributes
{
    /// <summary>
    /// Marks a generator field filled from the map generator's bindings. When the value is a
    /// generator and waitForGeneration is true, the owner runs only after that generator finished.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class GeneratorInjectAttribute : Attribute
    {
        public bool WaitForGeneration { get; }

        public GeneratorInjectAttribute(bool waitForGeneration = true)
        {
            WaitForGeneration = waitForGeneration;
        }
    }
}
