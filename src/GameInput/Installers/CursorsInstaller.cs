/*
 * Registers WallCursor and GateCursor in the Zenject container as singletons, so every injection
 * receives the same shared instance.
 */
using Gameplay.Rebuilding.Gates;
using Gameplay.Rebuilding.Walls;
using JetBrains.Annotations;
using Zenject;

namespace GameInput.Installers
{
    [UsedImplicitly]
    public class CursorsInstaller : Installer<CursorsInstaller>
    {
        public override void InstallBindings()
        {
            Container.Bind<WallCursor>().AsSingle();
            Container.Bind<GateCursor>().AsSingle();
        }
    }
}
