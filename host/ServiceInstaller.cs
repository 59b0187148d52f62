using System;
using Zenject;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// Binds, one instance each with their interfaces, the plain services that the project context or a
    /// scene's context held and that no installer of the game binds, and the assets it held, each by its type.
    /// </summary>
    public class ServiceInstaller : MonoInstaller
    {
        public Type[] Services = new Type[0];
        public Object[] Assets = new Object[0];

        public override void InstallBindings()
        {
            foreach (Type service in Services)
            {
                Container.BindInterfacesAndSelfTo(service).AsSingle();
            }
            foreach (Object asset in Assets)
            {
                Container.Bind(asset.GetType()).FromInstance(asset);
            }
        }
    }
}
