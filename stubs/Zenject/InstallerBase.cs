// Stand-in for Zenject's InstallerBase: a plain installer whose InstallBindings adds bindings to the injected Container.
namespace Zenject
{
    public abstract class InstallerBase
    {
        [Inject]
        protected DiContainer Container { get; private set; }

        public abstract void InstallBindings();
    }
}
