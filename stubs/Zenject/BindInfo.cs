// One binding of a container: its contracts, how its objects are made (the provider) and whether they are cached.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    internal enum ProviderKind
    {
        New,
        Instance,
        Resolve,
        Prefab,
        Prefabs,
        NewGameObject,
        NewComponentOn,
        ComponentOn,
        SubContainerPrefab,
        CustomFactory,
        Pool
    }

    internal class BindInfo
    {
        private static readonly Type[] FactoryInterfaces =
        {
            typeof(IFactory<>), typeof(IFactory<,>), typeof(IFactory<,,>), typeof(IFactory<,,,>), typeof(IFactory<,,,,>)
        };

        public readonly DiContainer Owner;
        public readonly List<Type> Contracts = new List<Type>();
        public Type Concrete;
        public object Id;
        public bool Cached;
        public bool NonLazy;
        public ProviderKind Kind;
        public object Target;
        public List<object> Arguments;
        public string GameObjectName;
        public string GroupName;
        public Action<InjectContext, object> Instantiated;
        public Action<object> Setup;
        public BindInfo Inner;
        public int InitialSize;
        public Type[] FactoryParams;

        private readonly Dictionary<Type, List<object>> _cache = new Dictionary<Type, List<object>>();
        private readonly HashSet<Type> _creating = new HashSet<Type>();
        private GameObject _prefabInstance;
        private object _factory;
        private object _pool;

        public BindInfo(DiContainer owner)
        {
            Owner = owner;
        }

        public List<object> GetInstances(Type contract, List<TypeValuePair> args)
        {
            var concrete = Concrete ?? contract;
            if (Cached && _cache.TryGetValue(concrete, out var list))
            {
                return list;
            }
            list = new List<object>();
            args = args == null ? new List<TypeValuePair>() : new List<TypeValuePair>(args);
            if (Arguments != null)
            {
                args.AddRange(TypeValuePair.FromValues(Arguments));
            }
            switch (Kind)
            {
                case ProviderKind.Instance:
                    list.Add(Target);
                    Store(concrete, list);
                    Owner.LazyInject(Target);
                    return list;
                case ProviderKind.Resolve:
                    list.Add(Owner.Resolve(concrete));
                    Store(concrete, list);
                    return list;
                case ProviderKind.ComponentOn:
                    list.Add(((GameObject)Target).GetComponent(concrete));
                    Store(concrete, list);
                    return list;
                case ProviderKind.New:
                    if (!_creating.Add(concrete))
                    {
                        throw new ZenjectException($"Circular dependency while constructing '{concrete}'");
                    }
                    object obj;
                    try
                    {
                        obj = Owner.Construct(concrete, args);
                    }
                    finally
                    {
                        _creating.Remove(concrete);
                    }
                    list.Add(obj);
                    Store(concrete, list);
                    Owner.InjectMembers(obj, args);
                    break;
                case ProviderKind.Prefab:
                case ProviderKind.Prefabs:
                    var go = Cached ? _prefabInstance : null;
                    var fresh = go == null;
                    var wasActive = false;
                    if (fresh)
                    {
                        go = Owner.CreatePrefabInstance((Object)Target, GetParent(), GameObjectName, null, out wasActive);
                        if (Cached)
                        {
                            _prefabInstance = go;
                        }
                    }
                    var found = DiContainer.ComponentsInChildren(go, concrete);
                    list.AddRange(Kind == ProviderKind.Prefab ? found.Take(1) : found);
                    if (list.Count == 0 && Kind == ProviderKind.Prefab)
                    {
                        throw new ZenjectException($"Prefab '{go.name}' has no component '{concrete}'");
                    }
                    Store(concrete, list);
                    if (fresh)
                    {
                        Owner.InjectGameObject(go, list.Count > 0 ? list[0] : null, args);
                        if (wasActive)
                        {
                            go.SetActive(true);
                        }
                    }
                    break;
                case ProviderKind.NewGameObject:
                    var newGo = new GameObject(GameObjectName ?? concrete.Name);
                    newGo.SetActive(false);
                    newGo.transform.SetParent(GetParent(), false);
                    var component = newGo.AddComponent(concrete);
                    list.Add(component);
                    Store(concrete, list);
                    Owner.InjectMembers(component, args);
                    newGo.SetActive(true);
                    break;
                case ProviderKind.NewComponentOn:
                    var added = ((GameObject)Target).AddComponent(concrete);
                    list.Add(added);
                    Store(concrete, list);
                    Owner.InjectMembers(added, args);
                    break;
                case ProviderKind.SubContainerPrefab:
                    var contextGo = Owner.CreatePrefabInstance((Object)Target, GetParent(), GameObjectName, null, out var contextWasActive);
                    var context = contextGo.GetComponent<GameObjectContext>();
                    if (context == null)
                    {
                        throw new ZenjectException($"Prefab '{contextGo.name}' has no GameObjectContext");
                    }
                    context.Run(Owner);
                    list.Add(context.Container.Resolve(concrete));
                    Store(concrete, list);
                    if (contextWasActive)
                    {
                        contextGo.SetActive(true);
                    }
                    break;
                default:
                    throw new ZenjectException($"Binding of '{concrete}' cannot be resolved directly");
            }
            foreach (var item in list)
            {
                Setup?.Invoke(item);
                Instantiated?.Invoke(new InjectContext(Owner), item);
            }
            return list;
        }

        // Makes one object for a factory or pool, passing the factory's arguments as extra injectables.
        public object Create(Type contract, object[] values)
        {
            var args = FactoryParams == null ? new List<TypeValuePair>() : TypeValuePair.FromTyped(FactoryParams, values);
            switch (Kind)
            {
                case ProviderKind.CustomFactory:
                    if (_factory == null)
                    {
                        _factory = Inner != null ? Inner.GetInstances(Inner.Contracts[0], null)[0] : Owner.Instantiate((Type)Target, null);
                    }
                    var iface = FactoryInterfaces[FactoryParams.Length].MakeGenericType(FactoryParams.Append(contract).ToArray());
                    return iface.GetMethod("Create").Invoke(_factory, BindingFlags.DoNotWrapExceptions, null, values, null);
                case ProviderKind.Pool:
                    if (_pool == null)
                    {
                        // Only pooled factories with exactly one argument work in this stub,
                        // unlike Zenject, whose pooled factories can also take no argument or
                        // several.
                        if (FactoryParams.Length != 1)
                        {
                            throw new ZenjectException("Pooled factories take exactly one argument");
                        }
                        var poolType = typeof(MonoPoolableMemoryPool<,,>).MakeGenericType(FactoryParams[0], typeof(IMemoryPool), contract);
                        _pool = Owner.Instantiate(poolType, null);
                        ((IPoolSetup)_pool).Setup(Inner);
                    }
                    return ((IPoolSetup)_pool).Spawn(new[] { values[0], _pool });
                default:
                    return GetInstances(contract, args)[0];
            }
        }

        private void Store(Type concrete, List<object> list)
        {
            if (Cached)
            {
                _cache[concrete] = list;
            }
        }

        private Transform GetParent()
        {
            return GroupName != null ? Owner.TransformGroup(GroupName) : Owner.DefaultParent;
        }
    }
}
