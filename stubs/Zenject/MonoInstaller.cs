// Stand-in for Zenject's MonoInstaller: a component whose InstallBindings adds bindings to its context's Container.
using UnityEngine;

namespace Zenject
{
    public abstract class MonoInstaller : MonoBehaviour
    {
        [Inject]
        protected DiContainer Container { get; private set; }

        public abstract void InstallBindings();
    }
}
