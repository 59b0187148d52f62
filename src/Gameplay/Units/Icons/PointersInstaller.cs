/*
 * Zenject installer asset that sets up pooled pointer prefabs. The vehicle, human, infected and
 * swarm pointers each get a memory pool that is filled in advance and parented under a named
 * transform group. A single GroupIconsPool is bound together with its interfaces.
 */
namespace Gameplay.Units.Icons
{
    using UnityEngine;
    using Zenject;

    [CreateAssetMenu(menuName = "SELROZO/Installers/IconsPrefabsInstaller", fileName = "IconsPrefabsInstaller")]
    public class PointersInstaller : ScriptableObjectInstaller
    {
        public HumanPointer HumanPointer;
        public VehiclePointer VehiclePointer;
        public InfectedPointer InfectedPointer;
        public InfectedPointer SwarmPointer;
        
        public override void InstallBindings()
        {
            // The initial sizes build 5 vehicle, 10 human, 10 infected and 4 swarm pointers at
            // install time.
            Container.BindMemoryPool<VehiclePointer, Pointer.Pool<VehiclePointer>>()
                .WithInitialSize(5)
                .FromComponentInNewPrefab(VehiclePointer)
                .UnderTransformGroup("VehiclePointerPool");

            Container.BindMemoryPool<HumanPointer, Pointer.Pool<HumanPointer>>()
                .WithInitialSize(10)
                .FromComponentInNewPrefab(HumanPointer)
                .UnderTransformGroup("HumanPointerPool");

            // The infected and swarm pools share the InfectedPointer type, so they are told apart
            // only by id. A consumer must inject with "InfectedPointers" or "SwarmPointers".
            Container.BindMemoryPool<InfectedPointer, Pointer.Pool<InfectedPointer>>()
                .WithId("InfectedPointers")
                .WithInitialSize(10)
                .FromComponentInNewPrefab(InfectedPointer)
                .UnderTransformGroup("InfectedPointerPool");
            
            Container.BindMemoryPool<InfectedPointer, Pointer.Pool<InfectedPointer>>()
                .WithId("SwarmPointers")
                .WithInitialSize(4)
                .FromComponentInNewPrefab(SwarmPointer)
                .UnderTransformGroup("SwarmPointerPool");

            Container.BindInterfacesAndSelfTo<GroupIconsPool>().AsSingle();
        }
    }
}
