/*
 * Calls CacheNavigationData on every building of a statically assigned BuildingsController,
 * reporting progress as it goes, and then clears that reference.
 */
using MapOperator.Runtime.Data.ConvertedData;
using MapOperator.Runtime.Generators.Interfaces;
using MapOperator.Runtime.Generators.Navigation;
using MapOperator.Runtime.Geography.Coordinates;
using MapOperator.Runtime.Utils.Attributes;
using System.Threading;
using System.Threading.Tasks;
using Controllers;

namespace MapEssentials.Generators
{
    public class BuildingsNavigationCache : Generator
    {
        [GeneratorInject(false)] private NavAreaLinksGenerator _navAreaLinksGenerator;
        [GeneratorInject(false)] private NavigationGenerator _navigationGenerator;

        /// <summary>
        /// Must be assigned before this generator runs; GenerateAsync dereferences it and then sets
        /// it to null, so a later run needs it assigned again.
        /// </summary>
        public static BuildingsController BuildingsController;

        protected override Task GenerateAsync(CancellationToken token)
        {
            var count = BuildingsController.Buildings.Count;
            for (var i = 0; i < BuildingsController.Buildings.Count; i++)
            {
                BuildingsController.Buildings[i].CacheNavigationData();
                // Reported before the next building, so with 4 buildings progress reads 0, 0.25,
                // 0.5 and 0.75.
                Progress = (float)i / count;
            }

            BuildingsController = null;
            return Task.CompletedTask;
        }
    }
}
