/*
 * Switches on the game object of each generated building in order, reporting progress as it goes,
 * on the main thread.
 */
using System.Threading;
using System.Threading.Tasks;
using MapOperator.Runtime.Generators.Buildings;
using MapOperator.Runtime.Generators.Interfaces;
using MapOperator.Runtime.Utils.Attributes;

namespace MapOperator.Runtime.Generators
{
    /// <summary>
    /// Shows the generated buildings once the collision grid is ready.
    /// </summary>
    public class WorldObjectsGenerator : Generator
    {
        [GeneratorInject] private WorldObjects _worldObjects;
        [GeneratorInject] private BuildingsGenerator _buildingsGenerator;

        /// <summary>
        /// Activating game objects uses the Unity API, which must be called from the main thread.
        /// </summary>
        protected override bool RunOnMainThread => true;
        public override bool BeforeNavigation => true;

        protected override Task GenerateAsync(CancellationToken token)
        {
            var buildings = _buildingsGenerator.Buildings;
            for (int i = 0; i < buildings.Count; i++)
            {
                // A building with no game object is skipped by the null-conditional call.
                buildings[i].GameObject?.SetActive(true);
                Progress = (float)i / buildings.Count;
            }

            return Task.CompletedTask;
        }
    }
}
