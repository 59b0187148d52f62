/*
 * Moves each building's game object vertically to the merged elevation at its current position,
 * keeping x and z. It reads BuildingsGenerator's buildings and their objects, so the buildings and
 * the elevation must be ready first. It runs on the main thread because it changes transforms.
 */
using System.Threading;
using System.Threading.Tasks;
using MapOperator.Runtime.Generators.Buildings;
using MapOperator.Runtime.Generators.Elevation;
using MapOperator.Runtime.Generators.Interfaces;
using MapOperator.Runtime.Utils.Attributes;

namespace MapOperator.Runtime.Generators.Terrains
{
    /// <summary>
    /// Sets every building on the ground: its game object is moved to the elevation under the
    /// centre of its footprint.
    /// </summary>
    public class TerrainOffsetGenerator : Generator
    {
        [GeneratorInject] private BuildingsGenerator _buildingsGenerator;
        [GeneratorInject] private MergedElevationGenerator _elevation;

        protected override bool RunOnMainThread => true;

        protected override Task GenerateAsync(CancellationToken token)
        {
            var buildings = _buildingsGenerator.Buildings;
            for (int i = 0; i < buildings.Count; i++)
            {
                var gameObject = buildings[i].GameObject;
                // Buildings without a game object are skipped but still count toward progress.
                if (gameObject != null)
                {
                    var position = gameObject.transform.position;
                    // Only y is replaced, so a building's horizontal placement never changes here.
                    position.y = _elevation.GetHeight(position);
                    gameObject.transform.position = position;
                }

                Progress = (float)i / buildings.Count;
            }

            return Task.CompletedTask;
        }
    }
}
