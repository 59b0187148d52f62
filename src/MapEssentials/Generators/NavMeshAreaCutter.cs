/*
 * Generator step that makes each building in the static BuildingsController cache its navigation
 * data and then clears that reference. BuildingsController must be assigned before every run,
 * because the loop reads it directly.
 */
using Gameplay.Buildings;
using Gameplay.Rebuilding.Walls;
using MapOperator.Runtime.Generators;
using MapOperator.Runtime.Generators.Interfaces;
using MapOperator.Runtime.Generators.Navigation;
using MapOperator.Runtime.Utils.Attributes;
using System.Threading;
using System.Threading.Tasks;
using Controllers;
using UnityEngine;

namespace MapEssentials.Generators
{
    public class NavMeshAreaCutter : Generator
    {
        [GeneratorInject(false)]
        private NavigationGenerator _navigationGenerator;
        
        /// <summary>
        /// Filled in from outside before this generator runs, and read once by GenerateAsync.
        /// </summary>
        public static BuildingsController BuildingsController;

        protected override async Task GenerateAsync(CancellationToken token)
        {
            foreach (var building in BuildingsController.Buildings)
            {
                building.CacheNavigationData();
            }

            // Cleared after use, so the next run needs a fresh assignment.
            BuildingsController = null;
        }
    }
}
