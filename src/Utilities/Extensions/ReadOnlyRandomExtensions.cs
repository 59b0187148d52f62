/*
 * Picks a random element from a read-only list in one of three ways: uniformly with Unity's global
 * generator, uniformly with a caller's Unity.Mathematics generator, or by weights. Every overload
 * rejects a null or empty list.
 */
using System;
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;
using Random = Unity.Mathematics.Random;

namespace Utilities.Extensions
{
	public static class ReadOnlyRandomExtensions
	{
		public static T GetReadOnlyRandom<T>(this IReadOnlyList<T> list)
		{
			if (list == null)
			{
				throw new ArgumentNullException(nameof(list));
			}

			if (list.Count == 0)
			{
				throw new ArgumentException("Empty list");
			}

			// The int overload of Range excludes its max, so the index falls in [0, Count).
			return list[UnityEngine.Random.Range(0, list.Count)];
		}

		public static T GetReadOnlyRandom<T>(this IReadOnlyList<T> list, ref Random random)
		{
			if (list == null)
			{
				throw new ArgumentNullException(nameof(list));
			}

			if (list.Count == 0)
			{
				throw new ArgumentException("Empty list");
			}

			// The generator is passed by ref, so the caller's state advances and repeated calls
			// give different picks.
			return list[random.NextInt(0, list.Count)];
		}

		public static T GetReadOnlyRandom<T>(this IReadOnlyList<T> list, IReadOnlyList<float> weights, Random? random = null)
		{
			if (list == null)
			{
				throw new ArgumentNullException(nameof(list));
			}

			if (list.Count == 0)
			{
				throw new ArgumentException("Empty list");
			}

			if (weights == null)
			{
				throw new ArgumentNullException(nameof(weights));
			}

			if (weights.Count == 0)
			{
				throw new ArgumentException("Empty weights");
			}

			if (list.Count != weights.Count)
			{
				throw new ArgumentException("Array sizes must be equal");
			}

			// A single element is returned without reading the weights.
			if (list.Count == 1)
			{
				return list[0];
			}

			var weightsList = new List<float>(weights);

			// Turns the weights into running totals. For example, [1, 3] becomes [1, 4].
			for (var i = 1; i < weightsList.Count; i++)
			{
				weightsList[i] += weightsList[i - 1];
			}

			// Rolls a value between 0 and the total. Because random arrives by value, the caller's
			// generator is not advanced.
			float randomIndex = random?.NextFloat(0, weightsList[weightsList.Count - 1]) ??
								UnityEngine.Random.Range(0, weightsList[weightsList.Count - 1]);

			// Picks the first index whose running total reaches the roll. For example, a roll of
			// 2.5 with totals [1, 4] gives index 1.
			int firstWeightIndex = weightsList.FindIndex(a => a >= randomIndex);

			// A result of -1 means no running total reaches the roll.
			if (firstWeightIndex == -1)
			{
				throw new ArgumentException("Weights must be positive");
			}

			return list[firstWeightIndex];
		}
	}
}
