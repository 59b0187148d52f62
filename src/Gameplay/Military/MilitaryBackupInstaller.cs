/*
 * Binds MilitaryBackupController as one shared instance under its concrete type and all its
 * interfaces, so Zenject runs its initialization.
 */
using Zenject;

namespace Gameplay.Military
{
    public class MilitaryBackupInstaller : Installer<MilitaryBackupInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<MilitaryBackupController>().AsSingle();
        }
    }
}
