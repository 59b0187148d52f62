// Stand-in for Zenject's binding chain (To, From..., As..., WithId, NonLazy ...): each call sets one part of the binding.
using System;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    public class FromBinder
    {
        // _info says how objects are made; _outer is the registered factory or pool binding when there is one.
        private readonly BindInfo _info;
        private readonly BindInfo _outer;

        internal FromBinder(BindInfo info, BindInfo outer = null)
        {
            _info = info;
            _outer = outer;
        }

        private BindInfo Registered => _outer ?? _info;

        public FromBinder To<TConcrete>()
        {
            _info.Concrete = typeof(TConcrete);
            return this;
        }

        /// <summary>
        /// ToSelf changes nothing on the binding in this stub, whereas Zenject's ToSelf sets the
        /// concrete type to the bound contract type itself.
        /// </summary>
        public FromBinder ToSelf()
        {
            return this;
        }

        public FromBinder FromInstance(object instance)
        {
            return From(ProviderKind.Instance, instance);
        }

        public FromBinder FromResolve()
        {
            return From(ProviderKind.Resolve, null);
        }

        public FromBinder FromComponentInNewPrefab(Object prefab)
        {
            return From(ProviderKind.Prefab, prefab);
        }

        public FromBinder FromComponentsInNewPrefab(Object prefab)
        {
            return From(ProviderKind.Prefabs, prefab);
        }

        public FromBinder FromNewComponentOnNewGameObject()
        {
            return From(ProviderKind.NewGameObject, null);
        }

        public FromBinder FromNewComponentOn(GameObject gameObject)
        {
            return From(ProviderKind.NewComponentOn, gameObject);
        }

        public FromBinder FromComponentOn(GameObject gameObject)
        {
            return From(ProviderKind.ComponentOn, gameObject);
        }

        /// <summary>
        /// This stub records nothing here and hands back the same binder, so only
        /// ByNewContextPrefab sets the provider; Zenject's FromSubContainerResolve returns a
        /// separate sub-container binder.
        /// </summary>
        public FromBinder FromSubContainerResolve()
        {
            return this;
        }

        public FromBinder ByNewContextPrefab(Object prefab)
        {
            return From(ProviderKind.SubContainerPrefab, prefab);
        }

        public FromBinder FromFactory<TFactory>()
        {
            return From(ProviderKind.CustomFactory, typeof(TFactory));
        }

        public FromBinder FromIFactory(Action<FromBinder> factoryBinding)
        {
            _info.Inner = new BindInfo(_info.Owner);
            _info.Inner.Contracts.Add(typeof(object));
            factoryBinding(new FromBinder(_info.Inner));
            return From(ProviderKind.CustomFactory, null);
        }

        public FromBinder FromMonoPoolableMemoryPool(Action<FromBinder> poolBinding)
        {
            _info.Inner = new BindInfo(_info.Owner);
            _info.Inner.Contracts.Add(_info.Contracts[0]);
            poolBinding(new FromBinder(_info.Inner));
            return From(ProviderKind.Pool, null);
        }

        public FromBinder AsSingle()
        {
            Registered.Cached = true;
            return this;
        }

        public FromBinder AsTransient()
        {
            Registered.Cached = false;
            return this;
        }

        public FromBinder NonLazy()
        {
            Registered.NonLazy = true;
            return this;
        }

        public FromBinder WithId(object id)
        {
            Registered.Id = id;
            return this;
        }

        public FromBinder WithArguments(params object[] arguments)
        {
            _info.Arguments = arguments.ToList();
            return this;
        }

        public FromBinder WithGameObjectName(string name)
        {
            _info.GameObjectName = name;
            return this;
        }

        public FromBinder UnderTransformGroup(string group)
        {
            _info.GroupName = group;
            return this;
        }

        public FromBinder OnInstantiated(Action<InjectContext, object> callback)
        {
            _info.Instantiated = callback;
            return this;
        }

        public FromBinder WithInitialSize(int size)
        {
            _info.InitialSize = size;
            return this;
        }

        private FromBinder From(ProviderKind kind, object target)
        {
            _info.Kind = kind;
            _info.Target = target;
            return this;
        }
    }
}
