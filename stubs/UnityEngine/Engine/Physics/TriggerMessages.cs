// Part of the Physics stand-in (no Unity counterpart): once a physics step, the trigger messages of colliders that start or stop overlapping.
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class TriggerMessages
    {
        internal static readonly List<Collider> Colliders = new List<Collider>();

        private static Dictionary<(int, int), (Collider, Collider)> _touching = new Dictionary<(int, int), (Collider, Collider)>();
        private static Dictionary<(int, int), (Collider, Collider)> _next = new Dictionary<(int, int), (Collider, Collider)>();

        /// <summary>
        /// Each enabled trigger on an active object meets each other enabled collider on an active object, except those of its
        /// own object, its parents and children (one body); OnTriggerEnter and OnTriggerExit go to the scripts of both objects.
        /// A pair that a disabled or destroyed collider leaves is dropped without an exit, as the engine does.
        /// </summary>
        internal static void Step()
        {
            Colliders.RemoveAll(c => c.IsDestroyed || c.gameObject == null);
            List<Collider> live = Colliders.FindAll(c => c.enabled && c.gameObject.activeInHierarchy);
            // Only pairs that a script hears are looked at, and a box around each shape however it is turned passes over most
            // of them before the exact test.
            List<bool> heard = live.ConvertAll(c => System.Array.Exists(c.GetComponents<MonoBehaviour>(),
                m => m.Methods.OnTriggerEnter != null || m.Methods.OnTriggerExit != null));
            List<int> all = new List<int>(System.Linq.Enumerable.Range(0, live.Count));
            List<int> listening = all.FindAll(k => heard[k]);
            List<Bounds> reach = live.ConvertAll(c =>
            {
                Bounds bounds = c.bounds;
                return new Bounds(bounds.center, Vector3.one * (bounds.size.magnitude + 0.001f));
            });
            _next.Clear();
            for (int i = 0; i < live.Count; i++)
            {
                Collider trigger = live[i];
                if (!trigger.isTrigger)
                {
                    continue;
                }
                foreach (int j in heard[i] ? all : listening)
                {
                    Collider other = live[j];
                    if ((other.isTrigger && j <= i) || !reach[i].Intersects(reach[j]) || trigger.transform.IsChildOf(other.transform)
                        || other.transform.IsChildOf(trigger.transform) || !Overlap(trigger, other))
                    {
                        continue;
                    }
                    (int, int) key = (trigger.GetInstanceID(), other.GetInstanceID());
                    _next[key] = (trigger, other);
                    if (!_touching.Remove(key))
                    {
                        Send(trigger, other, m => m.OnTriggerEnter);
                    }
                }
            }
            foreach ((Collider trigger, Collider other) in _touching.Values)
            {
                if (live.Contains(trigger) && live.Contains(other))
                {
                    Send(trigger, other, m => m.OnTriggerExit);
                }
            }
            (_touching, _next) = (_next, _touching);
        }

        private static void Send(Collider trigger, Collider other, System.Func<LifecycleMethods, System.Reflection.MethodInfo> message)
        {
            // As in the engine, disabled scripts get them too.
            foreach ((Collider to, Collider about) in new[] { (trigger, other), (other, trigger) })
            {
                foreach (MonoBehaviour script in to.gameObject.GetComponents<MonoBehaviour>())
                {
                    if (!script.IsDestroyed)
                    {
                        LifecycleMethods.Call(message(script.Methods), script, about);
                    }
                }
            }
        }

        private static bool Overlap(Collider a, Collider b)
        {
            if (b is SphereCollider)
            {
                (a, b) = (b, a);
            }
            if (!(a is SphereCollider sphere))
            {
                // Two boxes (a mesh is its bounds' box) meet as their world bounds do.
                return a.bounds.Intersects(b.bounds);
            }
            return SphereMeets(sphere.transform.TransformPoint(sphere.center), Radius(sphere), b);
        }

        /// <summary>Whether a sphere in the world meets the collider's shape.</summary>
        internal static bool SphereMeets(Vector3 center, float radius, Collider b)
        {
            if (b is SphereCollider ball)
            {
                radius += Radius(ball);
                return (ball.transform.TransformPoint(ball.center) - center).sqrMagnitude <= radius * radius;
            }
            return SphereMeetsBox(center, radius, b.transform.InverseTransformPoint, b.transform.TransformPoint, b.LocalCenter, b.LocalSize * 0.5f);
        }

        /// <summary>
        /// Whether a sphere meets a box, turned and scaled, given the ways into its own space and back: its point closest to
        /// the sphere's centre, found in its own space.
        /// </summary>
        internal static bool SphereMeetsBox(Vector3 center, float radius, System.Func<Vector3, Vector3> toBox, System.Func<Vector3, Vector3> fromBox,
            Vector3 boxCenter, Vector3 half)
        {
            Vector3 local = toBox(center) - boxCenter;
            Vector3 closest = new Vector3(Mathf.Clamp(local.x, -half.x, half.x), Mathf.Clamp(local.y, -half.y, half.y), Mathf.Clamp(local.z, -half.z, half.z));
            return (fromBox(boxCenter + closest) - center).sqrMagnitude <= radius * radius;
        }

        internal static float Radius(SphereCollider sphere)
        {
            Vector3 scale = sphere.transform.lossyScale;
            return sphere.radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Max(Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
        }
    }
}
