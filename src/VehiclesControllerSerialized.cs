/*
 * Saves each vehicle of the controller as a VehicleSerialized value, in a list presized to the
 * vehicle count. The list is rebuilt on every Serialize call.
 */
using Controllers;
using Gameplay.Vehicles;
using Newtonsoft.Json;
using Serialization; 
using System.Collections.Generic;

public class VehiclesControllerSerialized : ISerializedObjectInfo<VehiclesController>
{ 
	[JsonProperty] public List<VehicleSerialized> VehicleSerializedList { get; private set; }

	public void Serialize(VehiclesController serializableType)
	{
		VehicleSerializedList = new ( serializableType.Vehicles.Count );

		for (int i = 0; i < serializableType.Vehicles.Count; i++)
		{
			Vehicle vehicle = serializableType.Vehicles[i];
			VehicleSerializedList.Add(new VehicleSerialized(vehicle));
		}
	}
}
