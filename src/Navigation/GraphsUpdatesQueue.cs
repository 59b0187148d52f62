/*
 * Collects graph update objects through a static queue that any code can add to, and feeds them to
 * the AstarPath on this GameObject in batches. Each frame it waits until no graph update is queued
 * or running, then hands over up to MaxUpdatePerRequest entries in arrival order.
 */
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

namespace Navigation
{
    [RequireComponent(typeof(AstarPath))]
    public class GraphsUpdatesQueue : MonoBehaviour
    {
        private AstarPath _astarPath;

        /// <summary>
        /// Static, so every instance and every caller of Enqueue shares it; Awake and OnDestroy
        /// empty it, dropping any updates still pending.
        /// </summary>
        private static readonly Queue<GraphUpdateObject> Queue = new Queue<GraphUpdateObject>();
        
        public int MaxUpdatePerRequest = 10;

        
        public static void Enqueue(GraphUpdateObject update)
        {
            Queue.Enqueue(update);
        }

        private void Awake()
        {
            _astarPath = GetComponent<AstarPath>();
            Queue.Clear();
        }

        private void OnDestroy()
        {
            Queue.Clear();
        }

        private void Update()
        {
            if (_astarPath.IsAnyGraphUpdateQueued || _astarPath.IsAnyGraphUpdateInProgress)
                return;

            // With 25 updates queued and the default cap of 10, three idle frames pass on 10, 10
            // and then 5.
            var updatesCount = Mathf.Min(MaxUpdatePerRequest, Queue.Count);

            for (var i = 0; i < updatesCount; i++)
            {
                var update = Queue.Dequeue();
                _astarPath.UpdateGraphs(update);
            }
        }
    }
}
