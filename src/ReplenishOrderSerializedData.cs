/*
 * Saves a replenish order, adding whether its move step has already been made.
 */
using Gameplay.Units.Orders;
using Newtonsoft.Json;
using Serialization.Data.Orders;

public class ReplenishOrderSerializedData : OrderSerializedData
{
    [JsonProperty]
    public bool IsAfterMoveActionMade { get; private set; }

    /// <summary>
    /// Private constructor used only when the JSON is read back.
    /// </summary>
    [JsonConstructor]
    private ReplenishOrderSerializedData()
    {
    }

    public ReplenishOrderSerializedData(ReplenishOrder replenishOrder) : base(replenishOrder)
    {
        IsAfterMoveActionMade = replenishOrder.IsAfterMoveActionMade;
    }

    /// <summary>
    /// Rebuilds a ReplenishOrder from the saved flag alone.
    /// </summary>
    protected override Order Deserialize()
    {
        return new ReplenishOrder(IsAfterMoveActionMade);
    }
}
