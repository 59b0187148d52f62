// Stand-in for Unity's Collider: holds its settings (saved as Unity names them), gives plain bounds and meets other colliders in trigger messages.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        [SerializeField]
        private bool m_IsTrigger;

        public bool isTrigger
        {
            get => m_IsTrigger;
            set => m_IsTrigger = value;
        }

        public Collider()
        {
            TriggerMessages.Colliders.Add(this);
        }

        /// <summary>The world bounds of the shape, scaled by the object's scale; rotation is not applied.</summary>
        public Bounds bounds
        {
            get
            {
                Transform t = transform;
                if (t == null)
                {
                    return new Bounds(LocalCenter, LocalSize);
                }

                Vector3 scale = t.lossyScale;
                Vector3 size = Vector3.Scale(LocalSize, new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
                return new Bounds(t.TransformPoint(LocalCenter), size);
            }
        }

        public Vector3 ClosestPoint(Vector3 position) => bounds.ClosestPoint(position);

        internal virtual Vector3 LocalCenter => Vector3.zero;

        internal virtual Vector3 LocalSize => Vector3.zero;
    }
}
