/*
 * Base for serialized order data. It copies from an Order its priority-over-target-selector flag
 * and the three action ids for completion, failure and obsolescence, each a JSON property with a
 * private setter.
 */
using Gameplay.GameResources;
using Gameplay.Units.Orders;
using JetBrains.Annotations;
using Newtonsoft.Json;
using UnityEngine;

public abstract class OrderSerializedData
{
	[JsonProperty]
	public bool PriorityOverTargetSelector { get; private set; }

	[JsonProperty]
	public string CompleteActionId { get; private set; }

	[JsonProperty]
	public string FailedActionId { get; private set; }

	[JsonProperty]
	public string ObsoleteActionId { get; private set; }

	//For Json deserializer
	protected OrderSerializedData()
	{
	}

	protected OrderSerializedData(Order order)
	{
		PriorityOverTargetSelector = order.PriorityOverTargetSelector;
		CompleteActionId = order.CompleteActionId;
		FailedActionId = order.FailedActionId;
		ObsoleteActionId = order.ObsoleteActionId;
	}
}
