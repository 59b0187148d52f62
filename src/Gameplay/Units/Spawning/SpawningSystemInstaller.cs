/*
 * Sets up spawning bindings from the injected config: spawn point settings, a pooled factory of
 * spawn points built from the config prefab, the spawn data and spawn point controllers, and the
 * swarm spawner.
 */
using JetBrains.Annotations;
using UnityEngine;
using Zenject;

namespace Gameplay.Units.Spawning
{
    [UsedImplicitly]
    public class SpawningSystemInstaller : Installer<SpawningSystemInstaller>
    {
        [Inject] private GroupSpawningConfig _groupSpawningConfig;

        public override void InstallBindings()
        {
            Container
                .Bind<GroupSpawnPoint.Settings>()
                .FromInstance(_groupSpawningConfig.SpawnPointSettings)
                .AsSingle();

            // Spawn points come from a memory pool that starts with 50 instances parented under a
            // SpawnPoints group; the factory takes a Vector3.
            Container.BindFactory<Vector3, GroupSpawnPoint, GroupSpawnPoint.Factory>()
                .FromMonoPoolableMemoryPool(x => x.WithInitialSize(50)
                    .FromComponentInNewPrefab(_groupSpawningConfig.Prefab)
                    .UnderTransformGroup("SpawnPoints")
                );

            Container
                .BindInterfacesAndSelfTo<GroupSpawnDataController>()
                .AsSingle();

            // NonLazy creates this controller at install time instead of on first injection.
            Container
                .BindInterfacesAndSelfTo<GroupSpawnPointsController>()
                .AsSingle()
                .NonLazy();

            Container
                .Bind<SwarmSpawner>()
                .AsSingle();
        }
    }
}
