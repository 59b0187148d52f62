/*
 * Rect helpers for random sampling, clamping and edges. In Clamp and DebugDraw a rect stands for a
 * ground area, with its y mapped to world z. Also holds corner-based screen visibility checks for
 * RectTransforms. Random draws use Unity's global generator unless a Unity.Mathematics generator
 * is passed by ref, which then advances.
 */
using MapOperator.Runtime.Utils.Geometry;
using System.Collections.Generic;
using UnityEngine;

namespace Utilities.Extensions
{
	public static class RectExtensions
	{
		/// <summary>
		/// True when the other rect lies wholly inside this one, edges included.
		/// </summary>
		public static bool Contains(this Rect rect, ref Rect other)
		{
			return rect.xMin <= other.xMin && rect.yMin <= other.yMin && rect.xMax >= other.xMax && rect.yMax >= other.yMax;
		}

		public static Vector3 Clamp(this Rect rect, Vector3 vector)
		{
			// Clamps x to xMin..xMax and z to yMin..yMax, keeping y. For example, rect (0, 0, 10,
			// 10) maps (12, 5, -3) to (10, 5, 0).
			return new Vector3()
			{
				x = Mathf.Clamp(vector.x, rect.xMin, rect.xMax),
				y = vector.y,
				z = Mathf.Clamp(vector.z, rect.yMin, rect.yMax)
			};
		}

		public static Vector2 RandomPosition(this Rect rect)
		{
			var x = Random.Range(rect.xMin, rect.xMax);
			var y = Random.Range(rect.yMin, rect.yMax);

			return new Vector2(x, y);
		}

		public static Vector2 RandomPosition(this Rect rect, ref Unity.Mathematics.Random random)
		{
			// NextFloat excludes its max, whereas the float overload of Random.Range can return
			// it.
			var x = random.NextFloat(rect.xMin, rect.xMax);
			var y = random.NextFloat(rect.yMin, rect.yMax);

			return new Vector2(x, y);
		}

		public static Vector2 RandomOnEdge(this Rect rect)
		{
			float x, y;

			// Half the time a horizontal edge with random x is chosen, otherwise a vertical edge
			// with random y. Each of the four edges is equally likely whatever its length.
			bool xry = Random.value > 0.5f;

			if (xry)
			{
				y = Random.value > 0.5f ? rect.yMax : rect.yMin;
				x = Random.Range(rect.xMin, rect.xMax);
			}
			else
			{
				y = Random.Range(rect.yMin, rect.yMax);
				x = Random.value > 0.5f ? rect.xMax : rect.xMin;
			}

			return new Vector2(x, y);
		}

		public static IEnumerable<Segment2> GetEdges(this Rect rect)
		{
			var leftTop = new Vector2(rect.xMin, rect.yMax);
			var rightTop = new Vector2(rect.xMax, rect.yMax);
			var rightBottom = new Vector2(rect.xMax, rect.yMin);
			var leftBottom = new Vector2(rect.xMin, rect.yMin);

			// Edges are returned top, right, bottom, left, and each one ends where the next one
			// starts.
			yield return new Segment2(leftTop, rightTop);
			yield return new Segment2(rightTop, rightBottom);
			yield return new Segment2(rightBottom, leftBottom);
			yield return new Segment2(leftBottom, leftTop);
		}

		private static int CountCornersVisibleFrom(this RectTransform rectTransform, Camera camera = null)
		{
			Rect screenBounds = new Rect(0f, 0f, Screen.width, Screen.height);
			Vector3[] worldCorners = new Vector3[4];
			rectTransform.GetWorldCorners(worldCorners);
			int visibleCorners = 0;
			for (int i = 0; i < 4; i++)
			{
				Vector3 corner;
				// Without a camera, the world corners are taken directly as screen pixels.
				if (camera != null)
				{
					corner = camera.WorldToScreenPoint(worldCorners[i]);
				}
				else
				{
					corner = worldCorners[i];
				}

				// Rect.Contains with a Vector3 tests only x and y.
				if (screenBounds.Contains(corner))
				{
					visibleCorners++;
				}
			}

			return visibleCorners;
		}

		public static bool IsFullyVisibleFrom(this RectTransform rectTransform, Camera camera = null)
		{
			// An inactive object counts as not visible, and no corners are projected.
			if (!rectTransform.gameObject.activeInHierarchy)
			{
				return false;
			}

			// Requires all four corners to be on screen.
			return CountCornersVisibleFrom(rectTransform, camera) == 4;
		}

		public static bool IsVisibleFrom(this RectTransform rectTransform, Camera camera = null)
		{
			if (!rectTransform.gameObject.activeInHierarchy)
			{
				return false;
			}

			// One corner on screen is enough. Only corners are tested, not the area between them.
			return CountCornersVisibleFrom(rectTransform, camera) > 0;
		}

		public static void DebugDraw(this Rect rect, Color color, float time)
		{
			// Draws the outline on the y = 0 plane with rect y mapped to world z. The lines stay
			// for time seconds.
			Debug.DrawLine(new Vector3(rect.x, 0, rect.y), new Vector3(rect.x, 0, rect.y + rect.height), color, time);
			Debug.DrawLine(new Vector3(rect.x, 0, rect.y), new Vector3(rect.x + rect.width, 0, rect.y), color, time);
			Debug.DrawLine(new Vector3(rect.x + rect.width, 0, rect.y), new Vector3(rect.x + rect.width, 0, rect.y + rect.height), color, time);
			Debug.DrawLine(new Vector3(rect.x, 0, rect.y + rect.height), new Vector3(rect.x + rect.width, 0, rect.y + rect.height), color, time);
		}
	}
}
