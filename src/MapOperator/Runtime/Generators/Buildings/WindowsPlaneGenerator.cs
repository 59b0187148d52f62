/*
 * For every building of at least two 3-unit floors, one window strip is made per floor above the
 * ground on each wall at least MinWallLength long. Each strip is pushed Offset out from the wall.
 * GetHost is not overridden, so the strips become new objects under the "Windows" category rather
 * than sitting on the buildings.
 */
using System.Collections.Generic;
using System.Threading;
using MapOperator.Runtime.Generators.Interfaces;
using MapOperator.Runtime.Utils.Attributes;
using MapOperator.Runtime.Utils.Extensions;
using MapOperator.Runtime.Utils.Geometry;
using MapOperator.Runtime.Utils.Mesh;
using UnityEngine;

namespace MapOperator.Runtime.Generators.Buildings
{
    /// <summary>
    /// Puts a window strip just outside every wall of a building, one per floor above the ground
    /// floor, for walls long enough to hold a window.
    /// </summary>
    public class WindowsPlaneGenerator : MeshObjectsGenerator
    {
        public const float MinWallLength = 2f;
        public const float WindowHeight = 1.2f;
        public const float Offset = 0.02f;

        [GeneratorInject] private BuildingsGenerator _buildingsGenerator;

        protected override string Category => "Windows";

        protected override void BuildDrafts(List<MeshDraft> drafts, CancellationToken token)
        {
            foreach (var building in _buildingsGenerator.Buildings)
            {
                token.ThrowIfCancellationRequested();
                // Floors are counted at 3 units each. A 10-high building has 3 floors and gets
                // strips on floors 1 and 2; anything under 6 high gets none.
                int floors = Mathf.FloorToInt(building.Height / 3f);
                if (floors < 2)
                {
                    continue;
                }

                var draft = new MeshDraft { name = $"Windows_{building.ID}" };
                var footprint = building.Data.UnitySpacePosition.FoundationPolygon;
                // The offset sign follows the footprint's winding, so the strip lands on the same
                // side of the wall for either orientation.
                float side = footprint.Orientation == Orientation.Negative ? -Offset : Offset;
                foreach (var edge in footprint.GetEdges())
                {
                    if (edge.Length < MinWallLength)
                    {
                        continue;
                    }

                    var outward = edge.Direction.RotateCw90().ToVector3XZ() * side;
                    for (int floor = 1; floor < floors; floor++)
                    {
                        // Each strip starts 0.9 above its floor: floor 1 spans 3.9 to 5.1 and
                        // floor 2 spans 6.9 to 8.1.
                        float bottom = floor * 3f + 0.9f;
                        var a = edge.a.ToVector3XZ(bottom) + outward;
                        var b = edge.b.ToVector3XZ(bottom) + outward;
                        var up = Vector3.up * WindowHeight;
                        draft.Add(MeshDraft.Quad(a, a + up, b + up, b));
                    }
                }

                // A building whose walls are all shorter than MinWallLength adds no draft.
                if (draft.VertexCount > 0)
                {
                    drafts.Add(draft);
                }
            }
        }
    }
}
