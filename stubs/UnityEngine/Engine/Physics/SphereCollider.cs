// Stand-in for Unity's SphereCollider: holds its sphere.
namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize => Vector3.one * (radius * 2f);
    }
}
