using System.Threading;
using System.Threading.Tasks;
using MapOperator.Runtime.Generators.Interfaces;

namespace MapOperator.Runtime.Generators.Navigation
{
    /// <summary>
    /// The point where navigation is ready: the generators marked BeforeNavigation have run, and
    /// the pathfinding work queued by them is carried out.
    /// </summary>
    public class NavigationGenerator : Generator
    {
        protected override bool RunOnMainThread => true;

        protected override Task GenerateAsync(CancellationToken token)
        {
            if (AstarPath.active != null)
            {
                AstarPath.active.FlushWorkItems();
            }

            return Task.CompletedTask;
        }
    }
}
