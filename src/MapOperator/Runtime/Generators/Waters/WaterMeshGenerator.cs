/*
 * Gathers every land from LandsDataGenerator that WaterMeshes.IsWater accepts, tessellates each
 * foundation polygon with its holes at height 0.015, and merges them all into one draft named
 * Water. Unlike the land meshes, these vertices stay in world coordinates. When no water is found
 * no draft is added.
 */
using System.Collections.Generic;
using System.Threading;
using MapOperator.Runtime.Generators.Interfaces;
using MapOperator.Runtime.Generators.Terrains;
using MapOperator.Runtime.Utils.Attributes;
using MapOperator.Runtime.Utils.Extensions;
using MapOperator.Runtime.Utils.LibTessDotNet;
using MapOperator.Runtime.Utils.Mesh;

namespace MapOperator.Runtime.Generators.Waters
{
    /// <summary>
    /// One flat water surface mesh holding every water area of the map.
    /// </summary>
    public class WaterMeshGenerator : MeshObjectsGenerator
    {
        /// <summary>
        /// This is above LandsGenerator's 0.01, so water draws over land surfaces where the two
        /// overlap.
        /// </summary>
        public const float Height = 0.015f;

        [GeneratorInject] private LandsDataGenerator _landsDataGenerator;

        protected override string Category => "Water";

        protected override void BuildDrafts(List<MeshDraft> drafts, CancellationToken token)
        {
            var water = new MeshDraft { name = "Water" };
            foreach (var land in _landsDataGenerator.GetResult())
            {
                token.ThrowIfCancellationRequested();
                if (WaterMeshes.IsWater(land.Data.Tags))
                {
                    var tessellator = new Tessellator();
                    tessellator.AddPolygon(land.Data.UnitySpacePosition.FoundationPolygon, true);
                    tessellator.Tessellate();
                    // Each area's triangles are appended to the single shared draft, so the whole
                    // map's water becomes one mesh.
                    water.Add(tessellator.ToMeshDraftXZ(Height));
                }
            }

            // Without this check an empty mesh would be handed to the base generator when the map
            // has no water.
            if (water.VertexCount > 0)
            {
                drafts.Add(water);
            }
        }
    }
}
