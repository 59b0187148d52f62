/*
 * Tests whether a point lies inside a collider or within one unit of it.
 */
using UnityEngine;

namespace Utilities.Extensions
{
	public static class PhysicExtensions
	{
		/// <summary>
		/// ClosestPoint returns the point itself when it is inside, giving distance 0. Points less
		/// than 1 unit outside the surface also count as inside.
		/// </summary>
		public static bool IsInside(this Collider collider, Vector3 point)
			=> (collider.ClosestPoint(point) - point).sqrMagnitude < 1f;

	}
}
