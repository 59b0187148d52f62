/*
 * Saves a move-to-building order as the building's id, and rebuilds it through the injected
 * BuildingsController. The controller must be injected before Deserialize runs.
 */
using Controllers;
using Gameplay.Buildings;
using Gameplay.Units.Orders;
using Newtonsoft.Json;
using Serialization.Data.Orders;
using Zenject;

public class MoveToBuildingOrderSerializedData: OrderSerializedData
{
    [JsonProperty] public string BuildingId { get; private set; }
    [Inject]
    private BuildingsController _buildingsController;
    
    [JsonConstructor]
    private MoveToBuildingOrderSerializedData()
    {
    }

    public MoveToBuildingOrderSerializedData(MoveToBuildingOrder moveOrder) : base(moveOrder)
    {
        BuildingId = moveOrder.Building.Id;
    }

    protected override Order Deserialize()
    {
        Building building = _buildingsController.GetBuildingById(BuildingId);

        // If the lookup yields no building, the bool test fails and no order is returned.
        if (building)
        {
            return new MoveToBuildingOrder(building, false);
        }

        return null;
    }
}
