/*
 * Saves a move order as its target point and off-road flag, and rebuilds an order from those two
 * values. No lookup is needed because the target is a plain position.
 */
using Gameplay.Units.Orders;
using Newtonsoft.Json;
using Serialization.Data.Orders;
using UnityEngine;

public class MoveOrderSerializedData : OrderSerializedData
{
	[JsonProperty] public Vector3 Target { get; private set; }
	[JsonProperty] public bool DriveOffroad { get; private set; }


	[JsonConstructor]
	private MoveOrderSerializedData()
	{

	}
	
	public MoveOrderSerializedData(MoveOrder moveOrder) : base(moveOrder)
	{
		Target = moveOrder.Target;
		DriveOffroad = moveOrder.DriveOffroad;
	}

	protected override Order Deserialize()
	{
		return new MoveOrder(Target, DriveOffroad);
	}
}
