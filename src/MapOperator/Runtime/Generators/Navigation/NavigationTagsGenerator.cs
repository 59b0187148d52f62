using System.Threading;
using System.Threading.Tasks;
using MapOperator.Runtime.Generators.Interfaces;

namespace MapOperator.Runtime.Generators.Navigation
{
    /// <summary>
    /// Ordering stage before navigation: the navigation tags come from the tagged mesh objects
    /// that the generators depending on it have placed, so it has no work of its own.
    /// </summary>
    public class NavigationTagsGenerator : Generator
    {
        public override bool BeforeNavigation => true;

        protected override Task GenerateAsync(CancellationToken token) => Task.CompletedTask;
    }
}
