/*
 * Registers ResourcesController with Zenject as one shared, eagerly created instance under its own
 * type and its interfaces, and binds Resource.Factory to build resources through
 * Resource.CustomFactory.
 */
using JetBrains.Annotations;
using UnityEngine;
using Zenject;

namespace Gameplay.GameResources
{
    [UsedImplicitly]
    public class ResourcesInstaller : Installer<ResourcesInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<ResourcesController>().AsSingle().NonLazy();
            Container.BindFactory<ResourceCrate, Vector3, Resource, Resource.Factory>().FromFactory<Resource.CustomFactory>();
        }
    }
}
