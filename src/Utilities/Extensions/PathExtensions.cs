/*
 * Helpers for A* Pathfinding Project types: trimming and assigning point lists, adding node links,
 * and validating a finished path before use.
 */
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

namespace Utilities.Extensions
{
	public static class PathExtensions
	{
		/// <summary>
		/// Throw away leading points closer then distance, keeping at least one point
		/// </summary>
		public static void RemovePointsCloseTo(this List<Vector3> vectorPath, Vector3 position, float distance)
		{
			// The Count > 1 guard keeps the last point even when it lies within distance.
			while (vectorPath.Count > 1 && (vectorPath[0] - position).magnitude < distance)
			{
				vectorPath.RemoveAt(0);
			}
		}

		public static void SetPath(this ABPath path, List<Vector3> vectorPath)
		{
			// The points are copied into the path's own list. The given list must not be empty,
			// because its first and last points become both the original and the current
			// endpoints.
			path.vectorPath.Clear();
			path.vectorPath.AddRange(vectorPath);

			var startPoint = vectorPath[0];
			var endPoint = vectorPath[vectorPath.Count - 1];

			path.originalStartPoint = startPoint;
			path.originalEndPoint = endPoint;
			path.startPoint = startPoint;
			path.endPoint = endPoint;
		}

		public static NodeLink2 AddNodeLink2(this Transform node, Transform end, float cost)
		{
			NodeLink2 link = node.gameObject.AddComponent<NodeLink2>();
			link.end = end;
			link.costFactor = cost;
			// Apply runs after end and costFactor are set, so the link is built with those values.
			link.Apply();
			return link;
		}

		public static bool IsValid(this Path p)
		{
			// Checks run in this order: a path already in error, an empty path, a partial path
			// (accepted as is), then the end distance.
			if (p.error)
			{
				if (!string.IsNullOrEmpty(p.errorLog))
				{
					LogPrinter.PrintLogEditor(p.errorLog);
				}

				return false;
			}

			if (p.vectorPath.Count <= 0)
			{
				p.FailWithError("Empty path");
				return false;
			}

			if (p is ABPath partialPath && partialPath.calculatePartial)
			{
				return true;
			}

			if (p is ABPath path)
			{
				// A full ABPath must finish within 5 units of its requested end. For example,
				// ending 6 units away fails the path with an error.
				const float tolerance = 5f;
				var endPoint = p.vectorPath[p.vectorPath.Count - 1];
				if ((endPoint - path.originalEndPoint).magnitude > tolerance)
				{
					LogPrinter.PrintLogEditor("Target is to far, from destination");
					p.FailWithError("Target is to far, from destination");
					return false;
				}
			}

			return true;
		}
	}
}
