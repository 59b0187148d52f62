/*
 * Asset type for wrecked vehicles that adds no members of its own to VehicleDraft.
 */
using MapOperator.Runtime.Drafts.Vehicles;
using UnityEngine;

namespace Gameplay.Vehicles
{
    [CreateAssetMenu(fileName = "WreckedVehicleData", menuName = "SELROZO/Vehicles/WreckedVehicleData", order = 0)]
    public class WreckedVehicleData : VehicleDraft
    {
        
    }
}
