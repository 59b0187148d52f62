// Stand-in for Unity's MeshCollider: holds its mesh; its bounds are the mesh's.
namespace UnityEngine
{
    public class MeshCollider : Collider
    {
        public MeshCollider()
        {
            // As in the engine, a mesh collider added beside a mesh filter takes its mesh.
            sharedMesh = gameObject != null ? gameObject.GetComponent<MeshFilter>()?.sharedMesh : null;
        }

        public Mesh sharedMesh { get; set; }

        internal override Vector3 LocalCenter => sharedMesh != null ? sharedMesh.bounds.center : Vector3.zero;
        internal override Vector3 LocalSize => sharedMesh != null ? sharedMesh.bounds.size : Vector3.zero;
    }
}
