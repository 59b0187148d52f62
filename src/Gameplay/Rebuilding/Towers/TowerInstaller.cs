/*
 * Binds the tower's own components as single instances in the prefab's container so its parts can
 * be injected. In the editor, it asserts that each serialized reference is assigned.
 */
using Gameplay.CollisionDetections;
using ModestTree;
using UnityEngine;
using Zenject;

namespace Gameplay.Rebuilding.Towers
{
    public class TowerInstaller : MonoInstaller
    {
        [SerializeField]
        private Tower _tower;

        [SerializeField]
        private TowerAppearance _towerAppearance;

        [SerializeField]
        private CollisionDetector _collisionDetector;

        [SerializeField]
        private StructureDefenceModule structureDefenceModule;

        public override void InstallBindings()
        {
            Container.Bind<Tower>().FromInstance(_tower).AsSingle();
            Container.Bind<TowerAppearance>().FromInstance(_towerAppearance).AsSingle();
            Container.Bind<CollisionDetector>().FromInstance(_collisionDetector).AsSingle();
            Container.Bind<StructureDefenceModule>().FromInstance(structureDefenceModule).AsSingle();
        }

        private void OnValidate()
        {
            // OnValidate runs in the editor when inspector values change, so a missing reference
            // fails an assertion there rather than at binding time.
            Assert.IsNotNull(_tower);
            Assert.IsNotNull(_towerAppearance);
            Assert.IsNotNull(_collisionDetector);
            Assert.IsNotNull(structureDefenceModule);
        }
    }
}
