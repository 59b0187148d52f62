using System;
using System.Collections.Generic;

namespace MapOperator.Runtime.Utils.Extensions
{
    public static class CollectionExtensions
    {
        [ThreadStatic] private static Random _random;

        private static Random SharedRandom => _random ??= new Random();

        public static bool IsNullOrEmpty<T>(this ICollection<T> collection) => collection == null || collection.Count == 0;

        public static bool IsNullOrEmpty(this string text) => string.IsNullOrEmpty(text);

        /// <summary>
        /// The element at the index wrapped around the list, so -1 is the last one and Count the first.
        /// </summary>
        public static T GetLooped<T>(this IReadOnlyList<T> list, int index)
        {
            int count = list.Count;
            return list[((index % count) + count) % count];
        }

        /// <summary>
        /// Shuffles the list in place (Fisher-Yates) and returns it.
        /// </summary>
        public static List<T> Shuffle<T>(this List<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = SharedRandom.Next(i + 1);
                (list[i], list[j]) = (list[j], list[i]);
            }

            return list;
        }

        /// <summary>
        /// Removes a random element from the list and returns it.
        /// </summary>
        public static T PopRandom<T>(this IList<T> list)
        {
            int index = SharedRandom.Next(list.Count);
            T item = list[index];
            list.RemoveAt(index);
            return item;
        }

        /// <summary>
        /// Shuffles the list in place with the given generator, which is advanced.
        /// </summary>
        public static List<T> Shuffle<T>(this List<T> list, ref Unity.Mathematics.Random random)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = random.NextInt(0, i + 1);
                (list[i], list[j]) = (list[j], list[i]);
            }

            return list;
        }

        /// <summary>
        /// A random element drawn with Unity's random generator; default for an empty list.
        /// </summary>
        public static T GetRandom<T>(this IReadOnlyList<T> list)
        {
            return list.Count == 0 ? default : list[UnityEngine.Random.Range(0, list.Count)];
        }

        /// <summary>
        /// A random element drawn with the given generator, which is advanced.
        /// </summary>
        public static T GetRandom<T>(this IReadOnlyList<T> list, ref Unity.Mathematics.Random random)
        {
            return list[random.NextInt(0, list.Count)];
        }

        public static void AddOrReplace<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            dictionary[key] = value;
        }
    }
}
