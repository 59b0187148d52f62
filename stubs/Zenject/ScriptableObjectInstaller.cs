// Stand-in for Zenject's ScriptableObjectInstaller: an asset whose InstallBindings adds bindings to its context's Container.
using UnityEngine;

namespace Zenject
{
    public abstract class ScriptableObjectInstaller : ScriptableObject
    {
        [Inject]
        protected DiContainer Container { get; private set; }

        public abstract void InstallBindings();
    }
}
