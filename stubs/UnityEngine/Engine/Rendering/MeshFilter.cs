// Stand-in for Unity's MeshFilter: holds the mesh of its object.
namespace UnityEngine
{
    public sealed class MeshFilter : Component
    {
        private Mesh _mesh;
        private bool _ownsMesh;

        public Mesh sharedMesh
        {
            get => _mesh;
            set
            {
                _mesh = value;
                _ownsMesh = false;
            }
        }

        /// <summary>Like Unity, the first read copies a shared mesh so changes stay on this object.</summary>
        public Mesh mesh
        {
            get
            {
                if (!_ownsMesh && _mesh != null)
                {
                    Mesh copy = new Mesh { name = _mesh.name, vertices = _mesh.vertices, triangles = _mesh.triangles };
                    copy.normals = _mesh.normals;
                    copy.uv = _mesh.uv;
                    copy.colors = _mesh.colors;
                    copy.bounds = _mesh.bounds;
                    _mesh = copy;
                }

                _ownsMesh = true;
                return _mesh;
            }
            set
            {
                _mesh = value;
                _ownsMesh = true;
            }
        }
    }
}
