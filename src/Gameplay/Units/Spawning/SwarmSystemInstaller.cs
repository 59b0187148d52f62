/*
 * Binds the spawn point settings and pool, the virtual group and virtual character factories, the
 * spawn controllers and SwarmSpawner as single instances, and the swarm factory, all into the
 * installer's container.
 */
using Controllers.CharacterLogic;
using Gameplay.Stats;
using Gameplay.Units.Enemy;
using Gameplay.Units.Swarms;
using Gameplay.Units.Virtual;
using JetBrains.Annotations;
using UnityEngine;
using Zenject;
using CharacterInfo = Controllers.CharacterLogic.CharacterInfo;

namespace Gameplay.Units.Spawning
{
    /// <summary>
    /// Инстанцирует все необходимое для работы системы спавна юнитов
    /// </summary>
    [UsedImplicitly]
    public class SwarmSystemInstaller : Installer<SwarmSystemInstaller>
    {
        /// <summary>
        /// Resolved into the installer itself before InstallBindings runs, so its prefab and
        /// settings are available there.
        /// </summary>
        [Inject] private GroupSpawningConfig _groupSpawningConfig;

        public override void InstallBindings()
        {
            var spawnPointContainer = Container;
            spawnPointContainer.Bind<GroupSpawnPoint.Settings>().FromInstance(_groupSpawningConfig.SpawnPointSettings)
                .AsSingle();
            // Pre-creates 50 spawn points from the configured prefab under a "SpawnPoints"
            // transform group. Each one is placed by the Vector3 given to the factory.
            spawnPointContainer.BindFactory<Vector3, GroupSpawnPoint, GroupSpawnPoint.Factory>().FromMonoPoolableMemoryPool(x =>
                x.WithInitialSize(50).FromComponentInNewPrefab(_groupSpawningConfig.Prefab)
                    .UnderTransformGroup("SpawnPoints"));
            Container.BindInterfacesAndSelfTo<VirtualGroupsController>().AsSingle();
            Container.BindFactory<string, GroupDraft, VirtualGroup, VirtualGroup.Factory>().FromFactory<VirtualGroup.CustomFactory>();
            Container.BindFactory<VirtualGroup, CharacterInfo, Gameplay.Units.Characters.CharacterDraft, VirtualCharacter, VirtualCharacter.Factory>();
            Container.BindInterfacesAndSelfTo<GroupSpawnDataController>().AsSingle();
            // NonLazy creates this controller when the container starts, rather than on first
            // request.
            Container.BindInterfacesAndSelfTo<GroupSpawnPointsController>().AsSingle().NonLazy();
            // SwarmSpawner's constructor arguments, including its config, must be resolvable from
            // this container.
            Container.BindInterfacesAndSelfTo<SwarmSpawner>().AsSingle();
            Container.BindFactory<string, Swarm, Swarm.Factory>().FromFactory<Swarm.CustomFactory>();
        }

    }
}
