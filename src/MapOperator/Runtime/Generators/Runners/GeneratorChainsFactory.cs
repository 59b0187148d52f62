using System.Collections.Generic;
using System.Linq;
using MapOperator.Runtime.Generators.Interfaces;
using MapOperator.Runtime.Generators.Navigation;

namespace MapOperator.Runtime.Generators.Runners
{
    /// <summary>
    /// Orders the generators so each runs after its dependencies; generators that must precede
    /// navigation go first (the navigation generator waits for all of them) and late generators
    /// last, otherwise the binding order is kept.
    /// </summary>
    public class GeneratorChainsFactory
    {
        private readonly List<GeneratorChainPart> _parts;

        public GeneratorChainsFactory(IEnumerable<GeneratorChainPart> parts)
        {
            _parts = parts.ToList();
        }

        public IReadOnlyList<GeneratorChainPart> GetAllChainParts() => _parts;

        public List<GeneratorChainPart> GetRunOrder()
        {
            var remaining = new List<GeneratorChainPart>(_parts);
            var done = new HashSet<Generator>();
            var order = new List<GeneratorChainPart>();
            while (remaining.Count > 0)
            {
                var ready = remaining
                    .Where(part => part.Dependencies.All(d => done.Contains(d) || !_parts.Any(p => p.Generator == d)))
                    .Where(part => !(part.Generator is NavigationGenerator) || remaining.All(p => !p.Generator.BeforeNavigation))
                    .OrderBy(Priority).ThenBy(part => part.Order).FirstOrDefault();
                // A dependency cycle is broken by taking the earliest bound generator.
                ready ??= remaining.OrderBy(part => part.Order).First();
                remaining.Remove(ready);
                done.Add(ready.Generator);
                order.Add(ready);
            }

            return order;
        }

        private static int Priority(GeneratorChainPart part)
        {
            if (part.Generator is LateGenerator)
            {
                return 2;
            }

            return part.Generator.BeforeNavigation ? 0 : 1;
        }
    }
}
