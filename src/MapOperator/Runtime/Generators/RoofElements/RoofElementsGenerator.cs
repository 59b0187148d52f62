/*
 * Unless BuildingsConfig turns roof elements off, adds one chimney roof element to each building
 * tagged house, residential, detached or apartments. The chimney stands at a random point inside
 * the foundation polygon, at the building's height. All chimneys share one draft.
 */
using System.Threading;
using System.Threading.Tasks;
using MapOperator.Runtime.Configs.Building;
using MapOperator.Runtime.Generators.Buildings;
using MapOperator.Runtime.Generators.Interfaces;
using MapOperator.Runtime.MapObjects;
using MapOperator.Runtime.Utils.Attributes;
using UnityEngine;

namespace MapOperator.Runtime.Generators.RoofElements
{
    /// <summary>
    /// Puts a chimney on the roof of every residential building when roof elements are enabled;
    /// its place on the roof is drawn from the building's own random sequence.
    /// </summary>
    public class RoofElementsGenerator : Generator
    {
        public const string ChimneyType = "Chimmney";

        [GeneratorInject] private BuildingsGenerator _buildingsGenerator;
        [GeneratorInject(false)] private BuildingsConfig _config;

        /// <summary>
        /// One draft instance is shared by every chimney this generator adds.
        /// </summary>
        private readonly RoofElementDraft _chimney = new RoofElementDraft { Type = ChimneyType };

        protected override Task GenerateAsync(CancellationToken token)
        {
            // With no BuildingsConfig bound, roof elements count as enabled.
            if (_config != null && !_config.RoofElements)
            {
                return Task.CompletedTask;
            }

            var buildings = _buildingsGenerator.Buildings;
            for (int i = 0; i < buildings.Count; i++)
            {
                var building = buildings[i];
                // && binds tighter than ||, so a building is skipped when it has no "building" tag
                // or its value is none of the four kinds.
                if (!building.Data.Tags.TryGetValue("building", out var kind) || kind != "house" && kind != "residential" && kind != "detached" && kind != "apartments")
                {
                    continue;
                }

                // The random sequence comes from the building's own data, not from a shared
                // generator.
                var random = building.Data.GetRandom();
                var point = building.Data.UnitySpacePosition.FoundationPolygon.GetRandomPointInside(random);
                // The foundation point is 2D: its x and y become world x and z, and the height
                // becomes y.
                building.RoofElements.Add(new RoofElement(building.ID, new Vector3(point.x, building.Height, point.y), _chimney));
                // Skipped buildings do not update progress, so it only advances on buildings that
                // get a chimney.
                Progress = (float)i / buildings.Count;
            }

            return Task.CompletedTask;
        }
    }
}
