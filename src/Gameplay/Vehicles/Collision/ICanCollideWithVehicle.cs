/*
 * Object a vehicle can hit, exposing its movement and mass and receiving the vehicle on collision.
 */
using Gameplay.Units.Movements;

namespace Gameplay.Vehicles.Collision
{
    public interface ICanCollideWithVehicle
    {
        Movement Movement { get; }
        float GetMass();
        void OnCollidedWithVehicle( Vehicle vehicle );
    }
}
