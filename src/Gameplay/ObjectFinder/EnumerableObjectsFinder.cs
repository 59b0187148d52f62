/*
 * Makes an existing sequence of MonoBehaviours usable as an object finder by handing every
 * rectangle query to a GetObjectsIn extension on that sequence, optionally with a filter.
 */
using System;
using System.Collections.Generic;
using RBush;
using UnityEngine;
using Utilities.Extensions;

namespace Gameplay.ObjectFinder
{
    public class EnumerableObjectsFinder<T> : IObjectFinder<T> where T : MonoBehaviour
    {
        /// <summary>
        /// Only the reference is kept, so queries see whatever the sequence yields when they run.
        /// </summary>
        private readonly IEnumerable<T> _enumerable;

        public EnumerableObjectsFinder(IEnumerable<T> enumerable)
        {
            _enumerable = enumerable;
        }
        
        public IEnumerable<T> GetObjectsIn(Rect rect, Func<T, bool> condition)
        {
            return _enumerable.GetObjectsIn(rect, condition);
        }
        
        public IEnumerable<T> GetObjectsIn(Rect rect)
        {
            return _enumerable.GetObjectsIn(rect, null);
        }
    }
}
