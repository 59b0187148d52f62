/*
 * Finds components of type T by running a Unity physics box overlap over a rectangle, then keeping
 * each hit collider's T component that passes an optional predicate. The method is an iterator, so
 * the overlap only runs when enumeration starts. Every query reuses one fixed collider buffer.
 */
using System;
using System.Collections.Generic;
using MapOperator.Runtime.Utils.Extensions;
using UnityEngine;

namespace Gameplay.ObjectFinder
{
    public class PhysicOverlapObjectFinder<T> : IObjectFinder<T>
    {
        private readonly int _mask;
        private readonly Func<T, bool> _condition;
        /// <summary>
        /// The non-allocating overlap fills at most these 64 slots, so hits beyond 64 in one query
        /// are not returned.
        /// </summary>
        private readonly Collider[] _colliders = new Collider[64];
        /// <summary>
        /// Caches whether a predicate was given, so the loop tests a bool instead of comparing to
        /// null.
        /// </summary>
        private readonly bool _haveCondition;
        
        /// <summary>
        /// The default mask ~0 has every bit set, so all layers are included.
        /// </summary>
        public PhysicOverlapObjectFinder(int mask = ~0, Func<T, bool> condition = null)
        {
            _mask = mask;
            _condition = condition;

            if (_condition != null)
            {
                _haveCondition = true;
            }
        }
        
        public IEnumerable<T> GetObjectsIn(Rect rect)
        {
            // A rectangle with zero or negative width or height yields nothing and skips the
            // physics call.
            if (rect.width <= 0 || rect.height <= 0)
            {
                yield break;
            }
            
            // Half-extents are half the rectangle size, so a 10 by 4 rectangle gives extents of 5
            // and 2 around its centre, unrotated.
            int count = Physics.OverlapBoxNonAlloc(rect.center.ToVector3XZ(), (rect.size * 0.5f).ToVector3XZ(), _colliders,
                Quaternion.identity, _mask);
            
            // Slots are cleared as they are read, and the hit count ends each query. An enumerator
            // abandoned midway leaves stale colliders, and concurrent enumerations share this
            // buffer.
            for (int i = 0; i < count; i++)
            {
                // A null slot ends the loop early, before the hit count is reached.
                if (_colliders[i] == null)
                    break;

                if (_colliders[i].TryGetComponent<T>(out var component))
                {
                    if (_haveCondition)
                    {
                        if (_condition(component))
                        {
                            yield return component;
                        }
                    }
                    else
                    {
                        yield return component;
                    }
                }

                _colliders[i] = null;
            }
        }
    }
}
