using System;
using Zenject;

namespace Host
{
    /// <summary>
    /// Binds, one instance each with their interfaces, the plain services that the project context
    /// held and that no installer of the game binds.
    /// </summary>
    public class ServiceInstaller : MonoInstaller
    {
        public Type[] Services = new Type[0];

        public override void InstallBindings()
        {
            foreach (Type service in Services)
            {
                Container.BindInterfacesAndSelfTo(service).AsSingle();
            }
        }
    }
}
