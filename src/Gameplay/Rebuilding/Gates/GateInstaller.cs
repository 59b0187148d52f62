/*
 * Zenject installer for a single gate object that binds its gate, collision detector and defence
 * module as single instances. RequireComponent keeps a Gate on the same object.
 */
using Gameplay.CollisionDetections;
using Gameplay.Rebuilding.Towers;
using UnityEngine;
using Zenject;

namespace Gameplay.Rebuilding.Gates
{
    [RequireComponent(typeof(Gate))]
    public class GateInstaller : MonoInstaller
    {
        [SerializeField] private Gate gate;
        [SerializeField] private CollisionDetector collisionDetector;
        [SerializeField] private StructureDefenceModule structureDefenceModule;

        public override void InstallBindings()
        {
            Container.Bind<Gate>().FromInstance(gate).AsSingle();
            Container.Bind<CollisionDetector>().FromInstance(collisionDetector).AsSingle();
            Container.Bind<StructureDefenceModule>().FromInstance(structureDefenceModule).AsSingle();
        }

        private void OnValidate()
        {
        }
    }
}
