/*
 * Registers the NotAvailableBtnWithPopup on this same GameObject as a single instance in the
 * container of the GameObjectContext that lists this installer.
 */
using Zenject;

namespace Scripts.UI.Buttons
{
    public class NotAvailableBtnWithPopupInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<NotAvailableBtnWithPopup>()
                .FromInstance(GetComponent<NotAvailableBtnWithPopup>())
                .AsSingle();
        }
    }
}
