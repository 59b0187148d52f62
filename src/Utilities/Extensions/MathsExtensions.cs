/*
 * Checks whether a float holds a whole number. Also spreads points over a disc on the XZ plane
 * around an origin using golden-angle steps, appending them to a caller's list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Utilities.Extensions
{
	public static class MathsExtensions
	{
		public static bool IsIntValue(this float floatValue)
		{
			// The cast truncates toward zero. For example, 3.0 leaves 0 and passes, while -2.5
			// leaves -0.5 and fails.
			int intValue = (int)floatValue;
			float result = floatValue - intValue;

			if (result != 0f)
			{
				return false;
			}

			return true;
		}

		private static Vector3 GetPointInRadius(Vector3 origin, int p, int count, float radius, ref float currentAngle)
		{
			const float goldenAngle = 2.3999631f;

			// sqrt((p + 0.5) / count) spaces rings by equal area, and the radius itself is never
			// reached. For example, with count 4, point 1 sits at 0.61 of the radius. Y keeps the
			// origin's value.
			float r = Mathf.Sqrt((p + .5f) / count);
			Vector3 offset = new Vector3
			{
				[0] = radius * Mathf.Sin(currentAngle) * r,
				[2] = radius * Mathf.Cos(currentAngle) * r
			};

			currentAngle += goldenAngle;

			return offset + origin;
		}

		public static void GetPointsInRadius(Vector3 origin, int count, float radius, List<Vector3> result)
		{
			// The origin fills the first slot, so count points are added in all. A count of 0 or
			// less still adds the origin. The list is not cleared first.
			result.Add(origin);
			float currentAngle = 0;

			for (int p = 1; p < count; p++)
			{
				result.Add(GetPointInRadius(origin, p, count, radius, ref currentAngle));
			}
		}
	}
}
