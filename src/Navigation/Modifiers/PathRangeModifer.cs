/*
 * Removes the leading path points that lie within RemoveDistance of the seeker. It stops at the
 * first point outside that range and never removes the last point.
 */
using Pathfinding;
using UnityEngine;

namespace Navigation.Modifiers
{
	public class PathRangeModifer : MonoModifier
	{
		public override int Order => 11;
	
		public float RemoveDistance = 5f;

		public override void Apply(Path p)
		{
			if (p.path == null || p.path.Count == 0 || p.vectorPath == null || p.vectorPath.Count == 0)
			{
				return;
			}
			// Compares squared distances: RemoveDistance 5 gives 25, so points at distances 2 and
			// 4 are removed and a point at 7 stops the scan.
			var rangeSqr = RemoveDistance * RemoveDistance;
			var pos = seeker.transform.position;
			var count = 0;
			
			for (var index = 0; index < p.vectorPath.Count - 1; index++)
			{
				var point = p.vectorPath[index];
				var distSqr = (pos - point).sqrMagnitude;
				if (distSqr >= rangeSqr)
				{
					break;
				}

				count++;
			}

			if (count > 0)
			{
				p.vectorPath.RemoveRange(0, count);
			}
		}
	}
}
