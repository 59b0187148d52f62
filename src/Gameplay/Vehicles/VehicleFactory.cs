/*
 * Builds a vehicle by looking up its VehicleData in VehiclesStats under the type's enum name and
 * instantiating that data's prefab through the Zenject container, so the new vehicle's injections
 * are resolved; every created vehicle goes under a shared parent.
 */
using Utilities.Extensions;
using Zenject;
using Object = UnityEngine.Object;


namespace Gameplay.Vehicles
{
    public class VehicleFactory : IFactory<string, VehicleType, UnityEngine.Vector3, UnityEngine.Quaternion, Vehicle>
    {
        private readonly DiContainer _container;
        private readonly VehiclesStats _vehiclesStats;
        private readonly UnityEngine.Transform _parent;

        [Inject]
        public VehicleFactory(DiContainer container, VehiclesStats vehiclesStats)
        {
            _container = container;
            _vehiclesStats = vehiclesStats;
            // The parent is the child named Vehicles under the container's default parent, looked
            // up once when the factory is constructed.
            _parent = container.DefaultParent.GetChild("Vehicles");
        }
        
        public Vehicle Create(string id, VehicleType type, UnityEngine.Vector3 position, UnityEngine.Quaternion rotation)
        {
            var stats = _vehiclesStats.GetById(type.ToString());
            // Needs VehiclesStats to hold an entry for the type; a missing one makes GetById log
            // an error and return null.
            var vehicle = _container.InstantiatePrefabForComponent<Vehicle>(stats.Prefab, position, rotation, _parent);
            
            return vehicle;
        }
    }
}
