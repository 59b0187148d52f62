// Stand-in for A* Pathfinding's GraphModifier: a component told about graph scans and updates while it is enabled.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public abstract class GraphModifier : MonoBehaviour
    {
        private static readonly List<GraphModifier> Active = new List<GraphModifier>();

        internal static void TriggerGraphsUpdated()
        {
            GraphModifier[] modifiers = Active.ToArray();
            foreach (GraphModifier modifier in modifiers)
            {
                modifier.OnGraphsPreUpdate();
            }

            foreach (GraphModifier modifier in modifiers)
            {
                modifier.OnGraphsPostUpdate();
            }
        }

        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
            Active.Add(this);
        }

        protected virtual void OnDisable()
        {
            Active.Remove(this);
        }

        protected virtual void OnDestroy()
        {
        }

        /// <summary>
        /// This stub never calls OnPreScan, since no scan happens; the library calls it before each
        /// graph scan.
        /// </summary>
        public virtual void OnPreScan()
        {
        }

        public virtual void OnGraphsPreUpdate()
        {
        }

        public virtual void OnGraphsPostUpdate()
        {
        }
    }
}
