/*
 * Saves a take-vehicle order as the vehicle's Id. Deserialize asks the injected vehicles
 * controller for that vehicle and rebuilds the order, or returns null if the vehicle is not found
 * or has been destroyed.
 */
using Controllers;
using Gameplay.Units.Orders;
using Gameplay.Vehicles;
using Newtonsoft.Json;
using UnityEngine;
using Zenject;

namespace Serialization.Data.Orders
{
    public class TakeVehicleOrderSerializedData : OrderSerializedData
    {
        [Inject] private VehiclesController _vehiclesController;

        [JsonProperty] 
        public string VehicleId { get; private set;}
        [JsonConstructor]
        private TakeVehicleOrderSerializedData()
        {
        }

        public TakeVehicleOrderSerializedData(TakeVehicleOrder takeVehicleOrder) : base(takeVehicleOrder)
        {
            VehicleId = takeVehicleOrder.Vehicle.Id;
        }

        protected override Order Deserialize()
        {
            Vehicle vehicleById = _vehiclesController.GetVehicleById(VehicleId);
            
            // Unity's bool check is false both for a null result and for a destroyed vehicle, so
            // neither case produces an order.
            if (!vehicleById) return null;

            return new TakeVehicleOrder(vehicleById);
        }
    }
}
