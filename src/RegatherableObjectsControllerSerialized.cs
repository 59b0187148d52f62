/*
 * Stores the trees waiting to regrow by copying the controller's GrowingTrees entries into a new
 * list each time Serialize runs.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Serialization;

public class RegatherableObjectsControllerSerialized: ISerializedObjectInfo<RegatherableObjectsController>
{
	[JsonProperty] public List<RegenerableMapObjectInfo> TreesToRegrowInfoSerializedList {get; private set;}

	public void Serialize(RegatherableObjectsController serializableType)
	{
		TreesToRegrowInfoSerializedList = new();
		TreesToRegrowInfoSerializedList.AddRange(serializableType.GrowingTrees);
	}
}
