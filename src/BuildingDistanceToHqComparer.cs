/*
 * Orders buildings by squared XZ distance from the HQ to each building's bounding-box position. By
 * default farther buildings sort first, and passing false sorts nearest first.
 */
using System.Collections.Generic;
using Gameplay.Buildings;
using MapOperator.Runtime.Utils.Extensions;
using UnityEngine;

public struct BuildingDistanceToHqComparer : IComparer<Building>
{
	private Vector3 hqPosition;
	bool _byFarthest;

	public BuildingDistanceToHqComparer(Vector3 hqPos, bool byFarthest = true)
	{
		hqPosition = hqPos;
		_byFarthest = byFarthest;
	}

	public int Compare(Building a, Building b)
	{
		// A null building, or one without a GameObject, compares equal to anything.
		if (a == null || a.RawBuilding.GameObject == null)
		{
			return 0;
		}

		if (b == null || b.RawBuilding.GameObject == null)
		{
			return 0;
		}

		Vector2 hqDistA = a.RawBuilding.AABB.position - hqPosition.ToVector2XZ();
		Vector2 hqDistB = b.RawBuilding.AABB.position - hqPosition.ToVector2XZ();

		// For example, squared distances 25 and 9 with byFarthest give -1, so a sorts before b.
		if (hqDistA.sqrMagnitude > hqDistB.sqrMagnitude)
		{
			if (!_byFarthest)
			{
				return 1;
			}
			return -1;
		}

		if (hqDistA.sqrMagnitude < hqDistB.sqrMagnitude)
		{
			if (!_byFarthest)
			{
				return -1;
			}
			return 1;
		}

		return 0;
	}
}
