/*
 * Saves a disband order as its single after-move flag, and rebuilds a new order from that flag
 * alone.
 */
using Gameplay.Units.Orders;
using Newtonsoft.Json;
using Serialization.Data.Orders;

public class DisbandOrderSerializedData : OrderSerializedData
{
	[JsonProperty] public bool IsAfterMoveActionMade { get; private set; }


	/// <summary>
	/// The private parameterless constructor lets the JSON reader create the instance and fill the
	/// private setters.
	/// </summary>
	[JsonConstructor]
	private DisbandOrderSerializedData()
	{

	}

	public DisbandOrderSerializedData(DisbandOrder moveOrder) : base(moveOrder)
	{
		IsAfterMoveActionMade = moveOrder.IsAfterMoveActionMade;
	}

	protected override Order Deserialize()
	{
		return new DisbandOrder(IsAfterMoveActionMade);
	}
}
