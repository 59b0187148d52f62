// Stand-in for Zenject's Context: owns a container, runs its installers, injects its objects and starts the lifecycle kernel.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenject
{
    /// <summary>
    /// Run builds the container once, under the given parent, binds ZenjectBinding components,
    /// queues found behaviours for injection, runs scriptable-object installers before mono
    /// installers, resolves roots and then adds a MonoKernel.
    /// </summary>
    public abstract class Context : MonoBehaviour
    {
        // Public fields, so that Instantiate copies them to a copied context like serialized data.
        public List<MonoInstaller> Installers = new List<MonoInstaller>();

        public List<ScriptableObjectInstaller> ScriptableObjectInstallers = new List<ScriptableObjectInstaller>();

        [NonSerialized]
        private DiContainer _container;

        public DiContainer Container => _container;

        internal void Run(DiContainer parent)
        {
            if (_container != null)
            {
                return;
            }
            _container = new DiContainer(parent) { DefaultParent = transform };
            var injectables = new List<MonoBehaviour>();
            foreach (var root in GetRoots())
            {
                DiContainer.CollectInjectables(root, injectables, this);
            }
            foreach (var mb in injectables)
            {
                if (mb is ZenjectBinding binding)
                {
                    foreach (var component in binding.Components)
                    {
                        Container.Bind(component.GetType()).FromInstance(component);
                    }
                }
                Container.QueueForInject(mb);
            }
            foreach (var installer in ScriptableObjectInstallers)
            {
                Container.Inject(installer);
                installer.InstallBindings();
            }
            foreach (var installer in Installers)
            {
                Container.Inject(installer);
                installer.InstallBindings();
            }
            Container.ResolveRoots();
            gameObject.AddComponent<MonoKernel>().Initialize(Container);
        }

        // The GameObjects whose behaviours this context injects.
        protected virtual IEnumerable<GameObject> GetRoots()
        {
            yield return gameObject;
        }
    }
}
