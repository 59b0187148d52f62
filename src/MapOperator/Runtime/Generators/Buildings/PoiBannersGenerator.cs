/*
 * Places one banner per building that has at least one point of interest. The banner sits a little
 * above the first entrance, or on top of the building at its game object position when it has no
 * entrance.
 */
using System.Threading;
using System.Threading.Tasks;
using MapOperator.Runtime.Generators.Interfaces;
using MapOperator.Runtime.MapObjects;
using MapOperator.Runtime.Utils.Attributes;
using UnityEngine;

namespace MapOperator.Runtime.Generators.Buildings
{
    /// <summary>
    /// Hangs a banner at the first entrance (or the roof centre) of every building that holds
    /// points of interest.
    /// </summary>
    public class PoiBannersGenerator : Generator
    {
        [GeneratorInject] private PoisDataGenerator _poisDataGenerator;
        [GeneratorInject] private BuildingsGenerator _buildingsGenerator;

        protected override Task GenerateAsync(CancellationToken token)
        {
            var buildings = _buildingsGenerator.Buildings;
            for (int i = 0; i < buildings.Count; i++)
            {
                var building = buildings[i];
                if (building.PointsOfInterest.Count == 0)
                {
                    continue;
                }

                // The lift above the entrance is capped at 3: a 10-high building gets its banner 3
                // above the door, and a 2-high one gets it 2 above.
                var position = building.Entrances.Count > 0
                    ? building.Entrances[0].Position + Vector3.up * Mathf.Min(3f, building.Height)
                    : building.Data.UnitySpacePosition.GameObjectPosition + Vector3.up * building.Height;
                building.PoiBanners.Add(new SimpleMapObject(building.ID, position));
                // This reaches (n-1)/n at the last building, and RunAsync then sets Progress to 1.
                Progress = (float)i / buildings.Count;
            }

            return Task.CompletedTask;
        }
    }
}
