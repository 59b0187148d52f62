/*
 * Builds one mesh per building: a wall quad for each footprint edge, rising to the building
 * height, and a tessellated roof at that height, with every vertex shifted relative to the
 * building's game object position. BuildDrafts runs inside the base GenerateAsync, which
 * MeshObjectsGenerator sends to the thread pool. The base then calls GetHost so that draft i is
 * put on building i's own game object. This pairing relies on BuildDrafts adding exactly one draft
 * per building, in the order of Buildings.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MapOperator.Runtime.Generators.Interfaces;
using MapOperator.Runtime.Utils.Attributes;
using MapOperator.Runtime.Utils.Extensions;
using MapOperator.Runtime.Utils.LibTessDotNet;
using MapOperator.Runtime.Utils.Mesh;
using UnityEngine;

namespace MapOperator.Runtime.Generators.Buildings
{
    /// <summary>
    /// Gives every building's game object a mesh: its footprint extruded to its height with a flat
    /// roof, in the building's local space. A drawn building joins the map objects the modifiers see.
    /// </summary>
    public class MeshesDrawersGenerator : MeshObjectsGenerator
    {
        [GeneratorInject] private BuildingsGenerator _buildingsGenerator;

        protected override string Category => "BuildingMeshes";

        protected override async Task GenerateAsync(CancellationToken token)
        {
            // The base call is awaited first, so a building is added to Holder only after its mesh
            // has been attached.
            await base.GenerateAsync(token);
            foreach (var building in _buildingsGenerator.Buildings)
            {
                Holder.Add(building);
            }
        }

        protected override void BuildDrafts(List<MeshDraft> drafts, CancellationToken token)
        {
            foreach (var building in _buildingsGenerator.Buildings)
            {
                token.ThrowIfCancellationRequested();
                var origin = building.Data.UnitySpacePosition.GameObjectPosition;
                var draft = new MeshDraft { name = $"BuildingMesh_{building.ID}" };
                foreach (var edge in building.Data.UnitySpacePosition.FoundationPolygon.GetEdges())
                {
                    // Footprint points are planar, and the origin is subtracted because the mesh
                    // sits on the building's game object, not at the world origin.
                    var a = edge.a.ToVector3XZ() - origin;
                    var b = edge.b.ToVector3XZ() - origin;
                    var up = Vector3.up * building.Height;
                    draft.Add(MeshDraft.Quad(a, a + up, b + up, b, false));
                }

                var roof = new Tessellator();
                roof.AddContour(building.Data.UnitySpacePosition.FoundationPolygon.Nodes);
                roof.Tessellate();
                var roofDraft = roof.ToMeshDraftXZ(building.Height);
                for (int i = 0; i < roofDraft.vertices.Count; i++)
                {
                    // Only x and z are shifted, so the roof stays at building.Height above the
                    // object.
                    roofDraft.vertices[i] -= new Vector3(origin.x, 0f, origin.z);
                }

                draft.Add(roofDraft);
                // Drafts must keep the same count and order as Buildings, because GetHost looks up
                // the host by draft index.
                drafts.Add(draft);
            }
        }

        protected override GameObject GetHost(int index) => _buildingsGenerator.Buildings[index].GameObject;
    }
}
