/*
 * Relays trigger contacts from colliders that carry a DynamicTriggerInvoker to the serialized
 * listeners as enter and exit calls. A pooled set records which invokers are inside: a duplicate
 * enter is rejected with an error, and an exit for an invoker not in the set is ignored. While an
 * invoker is inside, its OnDisableInvoker event is routed to the exit path, and disabling this
 * component sends exits for everything still inside. The set is taken from the pool in Awake and
 * returned in OnDestroy.
 */
using System.Collections.Generic;
using System.Linq;
using Core;
using Zenject;
using UnityEngine;

namespace Utilities.Physic
{
    [RequireComponent(typeof(Collider))]
    public class DynamicTrigger : MonoBehaviour
    {
        [SerializeField]
        List<ExtendedMonoBehavior> listeners = new List<ExtendedMonoBehavior>();
        
        
        HashSet<DynamicTriggerInvoker> _intersectingInvokers;
        Collider _collider;
        
        private void Awake()
        {
            _collider = GetComponent<Collider>();
            if (_collider == null || !_collider.isTrigger)
                Debug.LogWarning("DynamicTrigger: Missing trigger collider!", this);
            _intersectingInvokers = HashSetPool<DynamicTriggerInvoker>.Instance.Spawn();
        }

        private void OnTriggerEnter(Collider other)
        {
            AddIntersectingInvoker(other);
        }

        private void AddIntersectingInvoker(Collider other)
        {
            var invoker = other.GetComponent<DynamicTriggerInvoker>();
            if (invoker == null)
                return;
            if (_intersectingInvokers.Contains(invoker))
            {
                Debug.LogError("Tried to add same DynamicTriggerInvoker multiple times, to DynamicTrigger");
                return;
            }
            _intersectingInvokers.Add(invoker);
            // Attached only after the set accepts the invoker and detached only when Remove
            // succeeds, so each invoker carries at most one handler.
            invoker.OnDisableInvoker += OnTriggerExit;
            
            foreach (var listener in listeners)
            {
                listener.OnDynamicTriggerEnter(other);
            }
        }
        
        private void OnTriggerExit(Collider other)
        {
            RemoveInvoker(other);
        }

        private void RemoveInvoker(Collider other)
        {
            var invoker = other.GetComponent<DynamicTriggerInvoker>();
            if (invoker == null)
                return;
            if (_intersectingInvokers.Remove(invoker) == false)
                return;
            invoker.OnDisableInvoker -= OnTriggerExit;
            
            foreach (var listener in listeners)
            {
                listener.OnDynamicTriggerExit(other);
            }
        }
        
        private void OnDisable()
        {
            RemoveAllInvokers();
        }

        private void OnDestroy()
        {
            HashSetPool<DynamicTriggerInvoker>.Instance.Despawn(_intersectingInvokers);
        }

        private void RemoveAllInvokers()
        {
            // Uses a while loop over First() instead of foreach because RemoveInvoker removes from
            // the set being walked.
            while (_intersectingInvokers.Count > 0)
            {
                RemoveInvoker(_intersectingInvokers.First().Collider);
            }
        }
    }
}
