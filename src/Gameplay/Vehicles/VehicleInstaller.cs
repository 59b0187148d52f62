/*
 * Binds this vehicle's own Vehicle and VehicleChatter instances as singletons, so components
 * injected through this installer's container receive those instances.
 */
using Audio;
using UnityEngine;
using Zenject;

namespace Gameplay.Vehicles
{
    public class VehicleInstaller : MonoInstaller
    {
        [SerializeField] private Vehicle _vehicle;
        [SerializeField] private VehicleChatter _vehicleChatter;
        
        public override void InstallBindings()
        {
            Container.Bind<Vehicle>().FromInstance(_vehicle).AsSingle();
            Container.Bind<VehicleChatter>().FromInstance(_vehicleChatter).AsSingle();
        }
    }
}
