/*
 * Collects per-vertex lists and triangle indices, either filled directly by callers or built by
 * Quad and Sphere. Add merges drafts and ToMesh turns the result into a Unity Mesh. Normals, uv
 * and colors run parallel to vertices, so entry i of each belongs to vertex i. ToMesh uploads one
 * of these lists only when its count equals the vertex count. Triangles hold indices into
 * vertices, three per triangle.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MapOperator.Runtime.Utils.Mesh
{
    /// <summary>
    /// Mesh data built on any thread and turned into a Mesh on the main thread. Triangles are
    /// clockwise seen from the front, as Unity draws them.
    /// </summary>
    public class MeshDraft
    {
        public string name = string.Empty;
        public readonly List<Vector3> vertices = new List<Vector3>();
        public readonly List<int> triangles = new List<int>();
        public readonly List<Vector3> normals = new List<Vector3>();
        public readonly List<Vector2> uv = new List<Vector2>();
        public readonly List<Color> colors = new List<Color>();

        public int VertexCount => vertices.Count;

        /// <summary>
        /// Appends another draft after this one and returns this draft so calls can be chained.
        /// </summary>
        public MeshDraft Add(MeshDraft draft)
        {
            // The incoming triangle indices are shifted by the vertex count before the append so
            // they still point at their own vertices: merging a quad into a draft of 10 vertices
            // turns its index 2 into 12.
            int offset = vertices.Count;
            vertices.AddRange(draft.vertices);
            normals.AddRange(draft.normals);
            uv.AddRange(draft.uv);
            colors.AddRange(draft.colors);
            foreach (int index in draft.triangles)
            {
                triangles.Add(index + offset);
            }

            return this;
        }

        /// <summary>
        /// A quad from four corners in drawing order, as two triangles, with a normal and 0..1 uvs.
        /// </summary>
        public static MeshDraft Quad(Vector3 vertex0, Vector3 vertex1, Vector3 vertex2, Vector3 vertex3, bool generateUV = true)
        {
            var draft = new MeshDraft { name = "Quad" };
            draft.vertices.AddRange(new[] { vertex0, vertex1, vertex2, vertex3 });
            // The normal is the cross product of the edges vertex0→vertex1 and vertex0→vertex3, so
            // the corners are taken as coplanar. For (0,0,0), (0,1,0), (1,1,0), (1,0,0),
            // cross((0,1,0), (1,0,0)) gives (0,0,-1). Collinear corners normalize to a zero
            // normal.
            Vector3 normal = Vector3.Cross(vertex1 - vertex0, vertex3 - vertex0).normalized;
            for (int i = 0; i < 4; i++)
            {
                draft.normals.Add(normal);
            }

            if (generateUV)
            {
                // The uvs map vertex0 to (0,0), vertex1 to (0,1), vertex2 to (1,1) and vertex3 to
                // (1,0). Without them the uv list stays empty and ToMesh leaves uvs off.
                draft.uv.AddRange(new[] { new Vector2(0f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f), new Vector2(1f, 0f) });
            }

            // Two triangles that share the diagonal from vertex0 to vertex2.
            draft.triangles.AddRange(new[] { 0, 1, 2, 0, 2, 3 });
            return draft;
        }

        /// <summary>
        /// A UV sphere centred on the origin.
        /// </summary>
        public static MeshDraft Sphere(float radius, int horizontalSegments, int verticalSegments)
        {
            var draft = new MeshDraft { name = "Sphere" };
            // Raises the counts to at least three segments around and two rows, the fewest that
            // still enclose a volume.
            horizontalSegments = Mathf.Max(3, horizontalSegments);
            verticalSegments = Mathf.Max(2, verticalSegments);
            // Rows run from the top pole (polar 0, y = radius) down to the bottom pole, so there
            // are verticalSegments + 1 rows.
            for (int v = 0; v <= verticalSegments; v++)
            {
                float polar = Mathf.PI * v / verticalSegments;
                // The inclusive bound adds a seam vertex at azimuth 2π. It sits where the first
                // vertex of the ring sits but has u = 1, so the texture wraps once around.
                for (int h = 0; h <= horizontalSegments; h++)
                {
                    float azimuth = 2f * Mathf.PI * h / horizontalSegments;
                    // The direction on the unit sphere doubles as the normal and, scaled by
                    // radius, as the position.
                    var normal = new Vector3(Mathf.Sin(polar) * Mathf.Cos(azimuth), Mathf.Cos(polar), Mathf.Sin(polar) * Mathf.Sin(azimuth));
                    draft.vertices.Add(normal * radius);
                    draft.normals.Add(normal);
                    draft.uv.Add(new Vector2((float)h / horizontalSegments, 1f - (float)v / verticalSegments));
                }
            }

            // Each row holds horizontalSegments + 1 vertices because of the seam vertex.
            int row = horizontalSegments + 1;
            for (int v = 0; v < verticalSegments; v++)
            {
                for (int h = 0; h < horizontalSegments; h++)
                {
                    // a is vertex h of row v and b is the vertex below it. With 4 segments a row
                    // is 5 vertices, so cell (v=1, h=2) uses a=7 and b=12 and adds triangles
                    // (7,8,12) and (8,13,12). At the poles a row collapses to one point, so one
                    // triangle of each cell there has zero area.
                    int a = v * row + h;
                    int b = a + row;
                    draft.triangles.AddRange(new[] { a, a + 1, b, a + 1, b + 1, b });
                }
            }

            return draft;
        }

        /// <summary>
        /// Per the class summary, call this on the main thread. A per-vertex list is uploaded only
        /// when its count matches the vertex count. Leaving normals off forces RecalculateNormals
        /// even when calculateNormals is false.
        /// </summary>
        public UnityEngine.Mesh ToMesh(bool calculateBounds = true, bool calculateNormals = false, bool optimize = false)
        {
            var mesh = new UnityEngine.Mesh { name = name };
            // Vertices are set before triangles so the indices have vertices to refer to.
            mesh.SetVertices(vertices);
            mesh.SetTriangles(triangles, 0);
            if (normals.Count == vertices.Count)
            {
                mesh.normals = normals.ToArray();
            }

            if (uv.Count == vertices.Count)
            {
                mesh.uv = uv.ToArray();
            }

            if (colors.Count == vertices.Count)
            {
                mesh.colors = colors.ToArray();
            }

            if (calculateNormals || normals.Count != vertices.Count)
            {
                mesh.RecalculateNormals();
            }

            if (calculateBounds)
            {
                mesh.RecalculateBounds();
            }

            if (optimize)
            {
                // Optimize can reorder vertices and indices, so draft indices no longer match the
                // mesh afterwards.
                mesh.Optimize();
            }

            return mesh;
        }
    }
}
