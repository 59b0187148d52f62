/*
 * Walks the lands made by LandsDataGenerator and keeps those whose tags IsGrass accepts. For each
 * one it draws points inside the land's foundation polygon with that land's own random sequence
 * and appends them to the position list at ground level (y = 0). The number of points comes from
 * the polygon area and the static Density. Lands are handled in result-list order, so each land's
 * points sit together in Positions.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MapOperator.Runtime.Generators.Interfaces;
using MapOperator.Runtime.Utils.Attributes;
using UnityEngine;

namespace MapOperator.Runtime.Generators.Terrains
{
    /// <summary>
    /// Spreads grass tufts over grass, park and meadow areas, Density tufts per 100 square world
    /// units, at points drawn from each area's own random sequence.
    /// </summary>
    public class GrassGenerator : Generator
    {
        /// <summary>
        /// A static field, so the value is shared by every GrassGenerator instance; the tuft count
        /// grows linearly with it and falls to zero when it is zero or negative.
        /// </summary>
        public static float Density = 1f;

        [GeneratorInject] private LandsDataGenerator _landsDataGenerator;

        private readonly List<Vector3> _positions = new List<Vector3>();

        public IReadOnlyList<Vector3> Positions => _positions;

        protected override Task GenerateAsync(CancellationToken token)
        {
            var lands = _landsDataGenerator.GetResult();
            for (int i = 0; i < lands.Count; i++)
            {
                token.ThrowIfCancellationRequested();
                var data = lands[i].Data;
                if (!IsGrass(data.Tags))
                {
                    continue;
                }

                var polygon = data.UnitySpacePosition.FoundationPolygon;
                var random = data.GetRandom();
                // Example: an area of 250 square units at Density 1 gives floor(2.5) = 2 tufts;
                // any area under 100 gives none.
                int count = Mathf.FloorToInt(polygon.Area / 100f * Density);
                for (int j = 0; j < count; j++)
                {
                    var point = polygon.GetRandomPointInside(random);
                    // This extra draw also advances the land's sequence between points, so the
                    // point sequence depends on it being here.
                    random.NextFloat();
                    _positions.Add(new Vector3(point.x, 0f, point.y));
                }

                // Progress is written after each land, including skipped ones, and reaches (n - 1)
                // / n at the last land rather than 1.
                Progress = (float)i / lands.Count;
            }

            return Task.CompletedTask;
        }

        private static bool IsGrass(IDictionary<string, string> tags)
        {
            // Null tags count as not grass. Otherwise any one match is enough: landuse grass,
            // meadow or village_green, leisure park or garden, or natural grassland.
            return tags != null && (tags.TryGetValue("landuse", out var landuse) && (landuse == "grass" || landuse == "meadow" || landuse == "village_green")
                || tags.TryGetValue("leisure", out var leisure) && (leisure == "park" || leisure == "garden")
                || tags.TryGetValue("natural", out var natural) && natural == "grassland");
        }
    }
}
