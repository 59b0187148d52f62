// Stand-in for Zenject's Installer<T>: an installer that can be installed with the static Install(container).
namespace Zenject
{
    public abstract class Installer<TDerived> : InstallerBase where TDerived : Installer<TDerived>
    {
        public static void Install(DiContainer container)
        {
            container.Install<TDerived>();
        }
    }
}
