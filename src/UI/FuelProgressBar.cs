/*
 * Stores the vehicle last passed to SetVehicle for other code to read; it draws nothing itself.
 */
using Gameplay.Vehicles;
using UnityEngine;

namespace UI
{
    public class FuelProgressBar : MonoBehaviour
    {
        public Vehicle CurrentVehicle { get; private set; }

        public void SetVehicle(Vehicle vehicle)
        {
            CurrentVehicle = vehicle;
        }
    }
}
