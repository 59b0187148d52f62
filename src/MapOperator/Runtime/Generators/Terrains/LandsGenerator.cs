/*
 * Builds one flat mesh draft per non-water land from LandsDataGenerator's result. Each foundation
 * polygon, holes included, is tessellated at height 0.01, and its vertices are moved into the
 * local space of the land's game object. A parallel index list records which land each draft came
 * from, so GetHost can return that land's game object for each draft.
 */
using System.Collections.Generic;
using System.Threading;
using MapOperator.Runtime.Generators.Interfaces;
using MapOperator.Runtime.Utils.Attributes;
using MapOperator.Runtime.Utils.Extensions;
using MapOperator.Runtime.Utils.LibTessDotNet;
using MapOperator.Runtime.Utils.Mesh;
using UnityEngine;

namespace MapOperator.Runtime.Generators.Terrains
{
    /// <summary>
    /// A flat mesh for every land area (water excepted, which has its own generator).
    /// </summary>
    public class LandsGenerator : MeshObjectsGenerator
    {
        /// <summary>
        /// This sits below WaterMeshGenerator's 0.015, so water surfaces draw above land surfaces.
        /// </summary>
        public const float Height = 0.01f;

        [GeneratorInject] private LandsDataGenerator _landsDataGenerator;

        /// <summary>
        /// Draft index to land index. Water lands are skipped, so the two differ. Example: with
        /// land 0 water, drafts 0 and 1 map to lands 1 and 2.
        /// </summary>
        private readonly List<int> _landIndices = new List<int>();

        protected override string Category => "Lands";

        protected override void BuildDrafts(List<MeshDraft> drafts, CancellationToken token)
        {
            var lands = _landsDataGenerator.GetResult();
            for (int i = 0; i < lands.Count; i++)
            {
                token.ThrowIfCancellationRequested();
                if (WaterMeshes.IsWater(lands[i].Data.Tags))
                {
                    continue;
                }

                var tessellator = new Tessellator();
                tessellator.AddPolygon(lands[i].Data.UnitySpacePosition.FoundationPolygon, true);
                tessellator.Tessellate();
                var draft = tessellator.ToMeshDraftXZ(Height);
                var origin = lands[i].Data.UnitySpacePosition.GameObjectPosition;
                // The tessellated vertices are in world space, and the host object sits at
                // GameObjectPosition. Subtracting that position keeps the mesh from being offset
                // twice.
                for (int v = 0; v < draft.vertices.Count; v++)
                {
                    draft.vertices[v] -= origin;
                }

                draft.name = $"Land_{lands[i].ID}";
                drafts.Add(draft);
                _landIndices.Add(i);
            }
        }

        /// <summary>
        /// Relies on the base class calling it with draft indices in the order BuildDrafts added
        /// the drafts.
        /// </summary>
        protected override GameObject GetHost(int index) => _landsDataGenerator.GetResult()[_landIndices[index]].GameObject;
    }
}
