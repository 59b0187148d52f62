/*
 * Builds one mesh draft per road from RoadsDataGenerator's result: a quad for each pair of
 * consecutive positions, as wide as the road's thickness and raised by Height. The drafts are
 * passed back to the MeshObjectsGenerator base under the "Roads" category.
 */
using System.Collections.Generic;
using System.Threading;
using MapOperator.Runtime.Generators.Interfaces;
using MapOperator.Runtime.Utils.Attributes;
using MapOperator.Runtime.Utils.Mesh;
using UnityEngine;

namespace MapOperator.Runtime.Generators.Navigation
{
    /// <summary>
    /// A flat strip mesh along every road, as wide as its lanes, slightly above the ground.
    /// </summary>
    public class RoadsLinesGenerator : MeshObjectsGenerator
    {
        /// <summary>
        /// Added to the y of every quad corner so the strip sits just above the mapped road points.
        /// </summary>
        public const float Height = 0.02f;

        [GeneratorInject] private RoadsDataGenerator _roadsDataGenerator;

        protected override string Category => "Roads";

        protected override void BuildDrafts(List<MeshDraft> drafts, CancellationToken token)
        {
            foreach (var road in _roadsDataGenerator.GetResult())
            {
                token.ThrowIfCancellationRequested();
                float half = road.GetRoadThickness() * 0.5f;
                var draft = new MeshDraft { name = $"Road_{road.OsmId}" };
                for (int i = 0; i + 1 < road.Positions.Count; i++)
                {
                    var a = road.Positions[i];
                    var b = road.Positions[i + 1];
                    var direction = (b - a).normalized;
                    // Rotates the direction a quarter turn in the XZ plane, (x, z) to (z, -x), and
                    // scales it to half the width: direction (1,0,0) with half 2 gives side
                    // (0,0,-2).
                    var side = new Vector3(direction.z, 0f, -direction.x) * half;
                    var lift = Vector3.up * Height;
                    // Corners run a-side, b-side, b+side, a+side, one edge on each side of the
                    // center line.
                    draft.Add(MeshDraft.Quad(a - side + lift, b - side + lift, b + side + lift, a + side + lift));
                }

                // A road yields no quads only with fewer than two positions, and such empty drafts
                // are left out.
                if (draft.VertexCount > 0)
                {
                    drafts.Add(draft);
                }
            }
        }
    }
}
