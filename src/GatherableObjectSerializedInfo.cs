/*
 * Snapshot of one gatherable object for JSON: its Id, runtime type, gathering progress when its
 * work is a GatherResourcesWork, and a position, rotation and scale record only for Debris. Null
 * properties are left out when written.
 */
using Gameplay.ObjectOnMap;
using Gameplay.Units.Player.Workers.WorkSystem;
using Gameplay.Units.Workers;
using Gameplay.Units.Workers.WorkSystem.Works;
using MapEssentials.Temp;
using Newtonsoft.Json;
using Serialization.Data.MapObjects;
using UnityEngine;

[JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
public struct GatherableObjectSerializedInfo
{
	[JsonProperty]
	public long Id { get; private set; }

	[JsonProperty]
	public System.Type GatherableType { get; private set; }

	[JsonProperty]
	public SerializedMapObject SerializedMapObject { get; private set; }

	[JsonProperty]
	public float TimeGathering { get; private set; }

	[JsonProperty]
	public float TimeToGather { get; private set; }


	public GatherableObjectSerializedInfo(GatherableObject gatherableObject)
	{
		Id = gatherableObject.Id;
		GatherableType = gatherableObject.GetType();

		// Both times stay 0 when the object has no gather work.
		TimeGathering = 0;
		TimeToGather = 0;
		if (gatherableObject.GetWork() is GatherResourcesWork gatherResourcesWork)
		{
			TimeGathering = gatherResourcesWork.TimeGathering;
			TimeToGather = gatherResourcesWork.TimeToGather;
		}

		Transform t = gatherableObject.transform;
		SerializedMapObject = null;
		// This is an exact type comparison, so a subclass of Debris gets no map object.
		if (GatherableType == typeof(Debris))
			SerializedMapObject = new SerializedMapObject(t.position, t.localEulerAngles, t.localScale);
	}
}
