// Stand-in for A* Pathfinding's MonoModifier: a component that post-processes the paths of the Seeker on its object.
using UnityEngine;

namespace Pathfinding
{
    public abstract class MonoModifier : MonoBehaviour
    {
        public Seeker seeker;

        public abstract int Order { get; }

        protected virtual void OnEnable()
        {
            seeker = GetComponent<Seeker>();
            if (seeker != null)
            {
                seeker.RegisterModifier(this);
            }
        }

        protected virtual void OnDisable()
        {
            if (seeker != null)
            {
                seeker.DeregisterModifier(this);
            }
        }

        public abstract void Apply(Path path);
    }
}
