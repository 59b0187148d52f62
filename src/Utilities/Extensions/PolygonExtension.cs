/*
 * Samples random points in a polygon and finds its farthest pair of vertices.
 */
using System.Collections.Generic;
using MapOperator.Runtime.Utils.Geometry;
using Unity.Mathematics;
using UnityEngine;
using Random = Unity.Mathematics.Random;

namespace Utilities.Extensions
{
	public static class PolygonExtension
	{
		public static IEnumerable<Vector2> GetRandomPointsInside(this Polygon polygon, int amount, Random random)
		{
			// The iterator is lazy: points are produced only as the caller enumerates, and each
			// new enumeration runs the loop again.
			for (int i = 0; i < amount; i++)
			{
				yield return polygon.GetRandomPointInside(random);
				random.NextFloat();
			}
		}

		public static void LongestDiagonal(this Polygon polygon, out float distance, out Vector3 firstPoint, out Vector3 secondPoint)
		{
			distance = 0;
			firstPoint = Vector3.zero;
			secondPoint = Vector3.zero;

			// Compares every pair of nodes, each node with itself included, using
			// Vector2.Distance. The strict > keeps the first farthest pair found. With fewer than
			// two distinct nodes, all outputs stay zero.
			foreach (var v1 in polygon.Nodes)
			{
				foreach (var v2 in polygon.Nodes)
				{
					float localMagnitude = Vector2.Distance(v1, v2);
					if (localMagnitude > distance)
					{
						distance = localMagnitude;
						firstPoint = v1;
						secondPoint = v2;
					}
				}
			}
		}
	}
}
