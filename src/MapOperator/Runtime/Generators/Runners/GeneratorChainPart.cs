using System.Collections.Generic;
using MapOperator.Runtime.Generators.Interfaces;

namespace MapOperator.Runtime.Generators.Runners
{
    /// <summary>
    /// A generator and the generators that must finish before it runs.
    /// </summary>
    public class GeneratorChainPart
    {
        public Generator Generator { get; }
        public List<Generator> Dependencies { get; } = new List<Generator>();
        public int Order { get; }

        public GeneratorChainPart(Generator generator, int order)
        {
            Generator = generator;
            Order = order;
        }
    }
}
