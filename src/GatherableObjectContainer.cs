/*
 * Keeps a list of gatherable objects, each of which removes itself through its OnDestroyed event.
 * Objects can be looked up by Id or as the one nearest a serialized map object's position.
 */
using System.Collections.Generic;
using Gameplay.ObjectOnMap;
using UnityEngine;

public abstract class GatherableObjectContainer
{
	private readonly List<GatherableObject> _gatherableObjects = new List<GatherableObject>();

	public void AddGatherableObj(GatherableObject gatherableObject)
	{
		// The subscription is undone in RemoveGatherable. Adding the same object twice subscribes
		// twice and lists it twice.
		gatherableObject.OnDestroyed += RemoveGatherable;

		_gatherableObjects.Add(gatherableObject);
	}

	private void RemoveGatherable(GatherableObject gatherableObject)
	{
		gatherableObject.OnDestroyed -= RemoveGatherable;
		_gatherableObjects.Remove(gatherableObject);
	}

	/// <summary>
	/// Linear scan where the first match wins; returns null when no object has the Id.
	/// </summary>
	public GatherableObject GetById(long id)
	{
		int cnt = _gatherableObjects.Count;
		for (int i = 0; i < cnt; i++)
		{
			if (_gatherableObjects[i].Id == id)
			{
				return _gatherableObjects[i];
			}
		}

		return null;
	}
	
	public GatherableObject GetByMapObjPos(Serialization.Data.MapObjects.SerializedMapObject serializedMapObject)
	{
		var cnt = _gatherableObjects.Count;
		int bestId = -1;
		float bestDist = float.MaxValue;
		for (var i = 0; i < cnt; i++)
		{
			// This reads the transform of every listed object.
			float dist = Vector3.Distance(_gatherableObjects[i].transform.position, serializedMapObject.Position);
			if (dist < bestDist)
			{
				bestDist = dist;
				bestId = i;
			}
		}
		// Only a nearest object closer than 10 units counts, so one at 12 returns null. An empty
		// list leaves bestId at -1 and also returns null.
		if (bestId > -1 && bestDist < 10f)
		{
			return _gatherableObjects[bestId];
		}

		return null;
	}
}
