/*
 * Binds a worker's Character, fog-of-war behavior and collision detector, all assigned in the
 * inspector, as single instances in the container this installer runs in. Other components in that
 * container can then inject them.
 */
using Gameplay.CollisionDetections;
using Gameplay.FogOfWar;
using Gameplay.Units.Characters;
using ModestTree;
using UnityEngine;
using Zenject;

namespace Gameplay.Units.Player.Workers
{
    public class WorkerInstaller : MonoInstaller
    {
        [SerializeField] private Character _worker;

        [SerializeField] private FogOfWarBehavior _fogOfWarBehavior;

        [SerializeField] private CollisionDetector _collisionDetector;

        public override void InstallBindings()
        {
            Container
                .Bind<Character>()
                .FromInstance(_worker)
                .AsSingle();

            Container
                .Bind<FogOfWarBehavior>()
                .FromInstance(_fogOfWarBehavior)
                .AsSingle();

            Container
                .Bind<CollisionDetector>()
                .FromInstance(_collisionDetector)
                .AsSingle();
        }
        
        /// <summary>
        /// Unity calls OnValidate in the editor when inspector values change, so a missing
        /// reference is flagged before play.
        /// </summary>
        private void OnValidate()
        {
            Assert.IsNotNull(_worker);
            Assert.IsNotNull(_fogOfWarBehavior);
            Assert.IsNotNull(_collisionDetector);
        }
    }
}
