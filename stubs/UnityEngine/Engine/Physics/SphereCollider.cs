// Stand-in for Unity's SphereCollider: holds its sphere.
namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        [SerializeField]
        private float m_Radius = 0.5f;

        public float radius
        {
            get => m_Radius;
            set => m_Radius = value;
        }

        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize => Vector3.one * (radius * 2f);
    }
}
