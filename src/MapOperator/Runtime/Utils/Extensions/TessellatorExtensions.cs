/*
 * Copies a tessellator's 2D vertices and triangle indices into a mesh draft on the ground plane at
 * the given height, with every normal pointing up.
 */
using MapOperator.Runtime.Utils.LibTessDotNet;
using MapOperator.Runtime.Utils.Mesh;
using UnityEngine;

namespace MapOperator.Runtime.Utils.Extensions
{
    public static class TessellatorExtensions
    {
        /// <summary>
        /// The tessellated triangles laid on the ground plane (x, 0, y), facing up.
        /// </summary>
        public static MeshDraft ToMeshDraftXZ(this Tessellator tessellator, float height = 0f)
        {
            var draft = new MeshDraft();
            foreach (var vertex in tessellator.Vertices)
            {
                draft.vertices.Add(new Vector3(vertex.x, height, vertex.y));
                draft.normals.Add(Vector3.up);
            }

            var elements = tessellator.Elements;
            // Each triangle's last two indices are swapped, so counter-clockwise (x, y) triangles
            // become clockwise seen from above, the winding Unity renders as front faces; a
            // trailing incomplete triple is ignored.
            for (int i = 0; i + 2 < elements.Count; i += 3)
            {
                draft.triangles.Add(elements[i]);
                draft.triangles.Add(elements[i + 2]);
                draft.triangles.Add(elements[i + 1]);
            }

            return draft;
        }
    }
}
