/*
 * Captures an area work for JSON as the resource it gathers plus one serialized entry per
 * gatherable object it involves. The constructor first adds the area's own gatherable list. It
 * then scans AllWorks and adds the object of any GatherResourcesWork whose Id is not listed yet,
 * so objects reachable only through a work also end up in GatherableList.
 */
using System.Collections.Generic;
using System.Linq;
using Gameplay.GameResources;
using Gameplay.ObjectOnMap;
using Gameplay.Units.Player.Workers.WorkSystem;
using Gameplay.Units.Workers;
using Gameplay.Units.Workers.WorkSystem.Works;
using Newtonsoft.Json;
using UnityEngine;

public class AreaWorkSerializedInfo : WorkSerializedInfo
{
	[JsonProperty]
	public ResourceID ResourceIdToGather { get; private set; }

	[JsonProperty]
	public List<GatherableObjectSerializedInfo> GatherableList { get; private set; }

	/// <summary>
	/// The parameterless constructor leaves both properties unset.
	/// </summary>
	public AreaWorkSerializedInfo()
	{
	}

	public AreaWorkSerializedInfo(AreaWork areaWork) : base(areaWork)
	{
		ResourceIdToGather = areaWork.AreaWorkType.ResourceID;

		GatherableList = new List<GatherableObjectSerializedInfo>(areaWork.GatherableObjects.Count);

		foreach (var obj in areaWork.GatherableObjects)
		{
			AddGatherable(obj);
		}

		//Take unavailable gatherables
		foreach (Work work in areaWork.AllWorks)
		{
			if (work is GatherResourcesWork grWork)
			{
				// The Id check keeps an object that is both listed and worked on from appearing
				// twice.
				if (GatherableList.Exists(x => x.Id == grWork.GatherableObject.Id))
				{
					continue;
				}

				AddGatherable(grWork.GatherableObject);
			}
		}
	}

	void AddGatherable(GatherableObject gatherableObject)
	{
		// Unity's bool conversion is false for destroyed objects, so destroyed gatherables are
		// skipped without adding an entry.
		if (!gatherableObject || !gatherableObject.transform)
		{
			return;
		}

		var gatherableObjectSerializedInfo = new GatherableObjectSerializedInfo(gatherableObject);

		GatherableList.Add(gatherableObjectSerializedInfo);
	}
}
