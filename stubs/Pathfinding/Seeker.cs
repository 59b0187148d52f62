// Stand-in for A* Pathfinding's Seeker: takes one path request at a time and answers it on the next frame through its callback, after its modifiers.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public class Seeker : MonoBehaviour
    {
        private readonly List<MonoModifier> _modifiers = new List<MonoModifier>();
        private Path _pending;
        private OnPathDelegate _pendingCallback;

        public int traversableTags = -1;
        public int[] tagPenalties = new int[32];
        public GraphMask graphMask = GraphMask.everything;
        public ITraversalProvider traversalProvider;

        public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback)
        {
            return StartPath(ABPath.Construct(start, end), callback);
        }

        public Path StartPath(Path p, OnPathDelegate callback = null)
        {
            if (_pending != null)
            {
                _pending.FailWithError("Canceled path because a new one was requested.");
                _pending.MarkDone();
            }

            // Only tags and tag penalties reach the path here; graphMask and traversalProvider are
            // never passed on, unlike the library's Seeker, which applies both to the path it
            // starts.
            p.enabledTags = traversableTags;
            p.tagPenalties = tagPenalties;
            _pending = p;
            _pendingCallback = callback;
            return p;
        }

        public void CancelCurrentPathRequest(bool pool = true)
        {
            if (_pending != null && !_pending.IsDone())
            {
                _pending.FailWithError("Canceled by script (Seeker.CancelCurrentPathRequest)");
            }
        }

        internal void RegisterModifier(MonoModifier modifier)
        {
            _modifiers.Add(modifier);
            _modifiers.Sort((a, b) => a.Order.CompareTo(b.Order));
        }

        internal void DeregisterModifier(MonoModifier modifier)
        {
            _modifiers.Remove(modifier);
        }

        private void Update()
        {
            if (_pending == null)
            {
                return;
            }

            Path p = _pending;
            OnPathDelegate callback = _pendingCallback;
            _pending = null;
            _pendingCallback = null;
            p.Calculate();
            if (!p.error)
            {
                foreach (MonoModifier modifier in _modifiers.ToArray())
                {
                    modifier.Apply(p);
                }
            }

            p.Return();
            callback?.Invoke(p);
        }
    }
}
