// Stand-in for Unity's VertexHelper: collects the vertices and triangles a Graphic builds.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unlike Unity's, this stub only stores vertices and indices and fills no mesh.
    /// </summary>
    public class VertexHelper
    {
        private readonly List<UIVertex> _vertices = new List<UIVertex>();
        private readonly List<int> _indices = new List<int>();

        public void Clear()
        {
            _vertices.Clear();
            _indices.Clear();
        }

        public void AddVert(UIVertex v)
        {
            _vertices.Add(v);
        }

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            _indices.Add(idx0);
            _indices.Add(idx1);
            _indices.Add(idx2);
        }
    }
}
