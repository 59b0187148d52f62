/*
 * Static, stateless helpers for lists, arrays and Vector3 paths. They read the last element, wrap
 * indexes, search, measure and trim polylines, find the nearest point or object to a position, and
 * insert into lists that are already sorted. Each method works only on the collection passed in.
 * AddSorted and TrimPathToClosestPoint change that collection in place; the others leave it
 * unchanged.
 */
using System;
using System.Collections.Generic;
using Gameplay.Core;
using MapOperator.Runtime.Utils.Extensions;
using Pathfinding;
using Unity.Collections;
using UnityEngine;

namespace Utilities.Extensions
{
    public static class CollectionsExtensions
    {
        /// <summary>
        /// Copies each transform's world position, as it is at call time, into a new array of the
        /// same length; later movement of the transforms is not reflected.
        /// </summary>
        public static Vector3[] ConvertToVector3Array(this IList<Transform> collection)
        {
            Vector3[] vectors = new Vector3[collection.Count];
            for (int i = 0; i < collection.Count; i++)
            {
                vectors[i] = collection[i].position;
            }

            return vectors;
        }

        /// <summary>
        /// The objects standing inside the rect on the ground plane (x, z) that meet the
        /// condition; a null condition lets every one through.
        /// </summary>
        public static IEnumerable<T> GetObjectsIn<T>(this IEnumerable<T> objects, Rect rect, Func<T, bool> condition)
            where T : MonoBehaviour
        {
            // Evaluated lazily through yield return: nothing is tested until the result is
            // enumerated, and positions are read at that moment.
            foreach (T obj in objects)
            {
                if (rect.Contains(obj.transform.position.ToVector2XZ()) && (condition == null || condition(obj)))
                {
                    yield return obj;
                }
            }
        }

        /// <summary>
        /// Throws ArgumentNullException for null and ArgumentException for an empty list rather
        /// than returning a default.
        /// </summary>
        public static T GetLast<T>(this IList<T> list)
        {
            if (list == null)
                throw new ArgumentNullException(nameof(list));
            if (list.Count == 0)
                throw new ArgumentException("Empty list");

            return list[list.Count - 1];
        }

        /// <summary>
        /// Same checks as GetLast for IReadOnlyList callers, since IList&lt;T&gt; does not derive
        /// from IReadOnlyList&lt;T&gt;.
        /// </summary>
        public static T GetLastReadOnly<T>(this IReadOnlyList<T> list)
        {
            if (list == null)
                throw new ArgumentNullException(nameof(list));
            if (list.Count == 0)
                throw new ArgumentException("Empty list");

            return list[list.Count - 1];
        }
        
        /// <summary>
        /// Sums the distances between consecutive points; an empty or one-point path gives 0, and
        /// null gives PositiveInfinity, which compares as longer than any finite path. Example:
        /// (0,0,0),(3,0,0),(3,4,0) gives 3 + 4 = 7.
        /// </summary>
        public static float GetLength(this List<Vector3> vectorPath)
        {
            if (vectorPath == null)
                return float.PositiveInfinity;
            
            float length = 0;
            for (int i = 0; i < vectorPath.Count - 1; i++)
            {
                length += (vectorPath[i] - vectorPath[i + 1]).magnitude;
            }

            return length;
        }
        
        public static float GetLength(this IReadOnlyList<Vector3> vectorPath)
        {
            if (vectorPath == null)
                return float.PositiveInfinity;
            
            float length = 0;
            for (int i = 0; i < vectorPath.Count - 1; i++)
            {
                length += (vectorPath[i] - vectorPath[i + 1]).magnitude;
            }

            return length;
        }
        
        /// <summary>
        /// Returns the index after the given one, wrapping to the start. With Count 4: index 3
        /// becomes 4, then 4 % 4 = 0; index -5 becomes -4, then -4 + 4 = 0. A collection for which
        /// IsNullOrEmpty() holds throws ArgumentException.
        /// </summary>
        public static int NextLoopedIndex<T>(this IList<T> collection, int index)
        {
            if (collection.IsNullOrEmpty())
                throw new ArgumentException("Collection can't be empty", nameof(collection));
            
            index++;

            while (index < 0)
                index += collection.Count;

            if (index >= collection.Count)
                index %= collection.Count;

            return index;
        }
        
        /// <summary>
        /// Linear scan returning the first index whose element satisfies the condition, or -1 when
        /// none does.
        /// </summary>
        public static int IndexOf<T>(this IList<T> collection, Func<T, bool> condition)
        {
            if (collection == null) throw new ArgumentNullException(nameof(collection));

            for (int i = 0; i < collection.Count; i++)
            {
                var sample = collection[i];
                if (condition.Invoke(sample))
                    return i;
            }

            return -1;
        }
        
        /// <summary>
        /// Because T is constrained to class, == compares references rather than any overloaded
        /// equality, so only the same instance matches.
        /// </summary>
        public static int IndexOf<T>(this IReadOnlyList<T> self, T elementToFind) where T : class
        {
            for (int i = 0; i < self.Count; i++)
            {
                if (self[i] == elementToFind)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Keeps a list already sorted ascending by CompareTo in order. The append and prepend
        /// checks skip the binary search. Otherwise BinarySearch returns an equal element's index
        /// or the complement of the insertion point. Example: [1,3,5] with 4 gives ~2 = -3, then
        /// ~(-3) = 2, so the list becomes [1,3,4,5].
        /// </summary>
        public static void AddSorted<T>(this List<T> collection, T item) where T : IComparable<T>
        {
            if (collection.Count == 0)
            {
                collection.Add(item);
                return;
            }

            if (collection[^1].CompareTo(item) <= 0)
            {
                collection.Add(item);
                return;
            }

            if (collection[0].CompareTo(item) >= 0)
            {
                collection.Insert(0, item);
                return;
            }

            int index = collection.BinarySearch(item);
            if (index < 0)
                index = ~index;
            collection.Insert(index, item);
        }
        
        /// <summary>
        /// Same insertion, ordered by the comparer, which must match the order the list is already
        /// sorted by.
        /// </summary>
        public static void AddSorted<T>(this List<T> collection, T item, IComparer<T> comparer)
        {
            if (collection.Count == 0)
            {
                collection.Add(item);
                return;
            }

            if (comparer.Compare(collection[^1], item) <= 0)
            {
                collection.Add(item);
                return;
            }

            if (comparer.Compare(collection[0], item) >= 0)
            {
                collection.Insert(0, item);
                return;
            }

            int index = collection.BinarySearch(item, comparer);
            if (index < 0)
                index = ~index;
            collection.Insert(index, item);
        }

        /// <summary>
        /// Finds the point on the polyline nearest to point by projecting onto each segment.
        /// Vector3.Lerp clamps the factor to 0..1, so each sample stays on its segment. Strict &lt;
        /// keeps the earliest segment on ties.
        /// </summary>
        public static void TrimPathToClosestPoint(this List<Vector3> path, Vector3 point)
        {
            float minSqrDistance = Mathf.Infinity;
            float factor = 0;
            int startIndex = 0;

            for (int i = 0; i < path.Count - 1; i++)
            {
                float sampleFactor = VectorMath.ClosestPointOnLineFactor(path[i], path[i + 1], point);
                var sampleLinePoint = Vector3.Lerp(path[i], path[i + 1], sampleFactor);
                var distance = (point - sampleLinePoint).sqrMagnitude;
                if (distance < minSqrDistance)
                {
                    minSqrDistance = distance;
                    factor = sampleFactor;
                    startIndex = i;
                }
            }

            var closestPoint = Vector3.Lerp(path[startIndex], path[startIndex + 1], factor);
            
            // Drops every point up to and including the segment start, then puts the projection in
            // front. Example: for A,B,C,D with the nearest point P on B–C (startIndex 1), the path
            // becomes P,C,D.
            path.RemoveRange(0, startIndex + 1);
            path.Insert(0, closestPoint);
        }
        
        /// <summary>
        /// T is unmanaged, so default(T) is the value with every field zeroed.
        /// </summary>
        public static bool IsDefault<T>(this T obj) where T : unmanaged
        {
            return obj.Equals(default(T));
        }
        
        /// <summary>
        /// NativeList version: InsertRange(index, 1) opens a slot by shifting later elements up by
        /// one, and the item is then written into it.
        /// </summary>
        public static void AddSorted<T>(this NativeList<T> collection, T item) where T : unmanaged, IComparable<T>
        {
            if (collection.Length == 0)
            {
                collection.Add(item);
                return;
            }

            if (collection[^1].CompareTo(item) <= 0)
            {
                collection.Add(item);
                return;
            }

            if (collection[0].CompareTo(item) >= 0)
            {
                collection.InsertRange(0, 1);
                collection[0] = item;
                return;
            }
            
            int index = collection.BinarySearch(item);
            if (index < 0)
                index = ~index;
            collection.InsertRange(index, 1);
            collection[index] = item;
        }
        
        public static void AddSorted<T>(this NativeList<T> collection, T item, IComparer<T> comparer) where T : unmanaged, IComparable<T>
        {
            if (collection.Length == 0)
            {
                collection.Add(item);
                return;
            }

            if (comparer.Compare(collection[^1], item) <= 0)
            {
                collection.Add(item);
                return;
            }

            if (comparer.Compare(collection[0], item) >= 0)
            {
                collection.InsertRange(0, 1);
                collection[0] = item;
                return;
            }

            int index = collection.BinarySearch(item, comparer);
            if (index < 0)
                index = ~index;
            collection.InsertRange(index, 1);
            collection[index] = item;
        }

        /// <summary>
        /// Compares squared distances, which order the same as true distances without a square
        /// root. An empty array returns default(Vector3), and on ties the first point wins.
        /// </summary>
        public static Vector3 GetClosest(this Vector3[] collection, Vector3 position)
        {
            Vector3 nearestVector3 = default;
            float minDistance = float.MaxValue;

            for (int i = 0; i < collection.Length; i++)
            {
                var sample = collection[i];
                var distance = Vector3.SqrMagnitude(sample - position);
                if (distance < minDistance)
                {
                    nearestVector3 = sample;
                    minDistance = distance;
                }
            }

            return nearestVector3;
        }


        /// <summary>
        /// Returns the nearest entry that passes the condition, or null when none does. Entries for
        /// which IsNull() holds are skipped before Position is read. The condition is invoked only
        /// for entries closer than the best accepted so far.
        /// </summary>
        public static T GetClosest<T>(this IReadOnlyList<T> collection, Vector3 position, Func<T, bool> condition = null) where T : class, IPositionUser
        {
            T closest = default;
            float minDistance = float.MaxValue;

            for (int i = 0; i < collection.Count; i++)
            {
                var sample = collection[i];
                if (sample.IsNull())
                    continue;
                var distance = Vector3.SqrMagnitude(sample.Position - position);
                if (distance < minDistance)
                {
                    if (condition == null || condition.Invoke(sample))
                    {
                        closest = sample;
                        minDistance = distance;
                    }
                }
            }

            return closest;
        }
    }
}
