/*
 * Wraps a character-attack order for saving by passing it to the base order data, and adds no
 * fields of its own.
 */
using Gameplay.Units.Orders;
using Newtonsoft.Json;
using Serialization.Data.Orders;

public class AttackCharacterOrderSerializedData : OrderSerializedData
{
	[JsonConstructor]
	private AttackCharacterOrderSerializedData()
	{
 
	}

	public AttackCharacterOrderSerializedData(AttackCharacterOrder moveOrder) : base(moveOrder)
	{
		
	}

	protected override Order Deserialize()
	{
		return null;
	}
}
