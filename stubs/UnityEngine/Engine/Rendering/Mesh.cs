// Stand-in for Unity's Mesh: holds its vertex and index data and computes its bounds and normals.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private int[] _triangles = new int[0];

        public Vector3[] vertices
        {
            get => (Vector3[])_vertices.Clone();
            set => _vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone();
        }

        public int[] triangles
        {
            get => (int[])_triangles.Clone();
            set => _triangles = value == null ? new int[0] : (int[])value.Clone();
        }

        /// <summary>
        /// Unlike Unity, whose getters return copies, these hand out the stored array itself, so
        /// changing its elements changes the mesh.
        /// </summary>
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public Bounds bounds { get; set; }

        public void SetVertices(List<Vector3> inVertices) => vertices = inVertices.ToArray();
        /// <summary>
        /// The submesh index is ignored, unlike Unity, which sets only that submesh's triangles.
        /// </summary>
        public void SetTriangles(List<int> inTriangles, int submesh) => triangles = inTriangles.ToArray();

        public void Clear()
        {
            _vertices = new Vector3[0];
            _triangles = new int[0];
            normals = new Vector3[0];
            uv = new Vector2[0];
            colors = new Color[0];
            bounds = default;
        }

        public void RecalculateBounds()
        {
            if (_vertices.Length == 0)
            {
                bounds = default;
                return;
            }

            Bounds b = new Bounds(_vertices[0], Vector3.zero);
            foreach (Vector3 v in _vertices)
            {
                b.Encapsulate(v);
            }

            bounds = b;
        }

        /// <summary>Each vertex normal is the normalized sum of the face normals around it.</summary>
        public void RecalculateNormals()
        {
            Vector3[] result = new Vector3[_vertices.Length];
            for (int i = 0; i + 2 < _triangles.Length; i += 3)
            {
                int a = _triangles[i], b = _triangles[i + 1], c = _triangles[i + 2];
                Vector3 face = Vector3.Cross(_vertices[b] - _vertices[a], _vertices[c] - _vertices[a]);
                result[a] += face;
                result[b] += face;
                result[c] += face;
            }

            for (int i = 0; i < result.Length; i++)
            {
                result[i] = result[i].normalized;
            }

            normals = result;
        }

        /// <summary>
        /// Does nothing here, unlike Unity, which reorders the mesh data for rendering.
        /// </summary>
        public void Optimize()
        {
        }

        public void OptimizeIndexBuffers()
        {
        }

        public void OptimizeReorderVertexBuffer()
        {
        }
    }
}
