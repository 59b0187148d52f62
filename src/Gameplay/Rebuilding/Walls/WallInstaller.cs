/*
 * Binds the assigned Wall into the container as one shared instance for injection.
 */
using UnityEngine;
using Zenject;

namespace Gameplay.Rebuilding.Walls
{
    public class WallInstaller : MonoInstaller
    {
        [SerializeField] private Wall _wall;

        public override void InstallBindings()
        {
            Container.Bind<Wall>().FromInstance(_wall).AsSingle();
        }
    }
}
