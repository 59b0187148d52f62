// Stand-in for Zenject's DiContainer: holds and replaces bindings, creates and injects objects, resolves single objects and lists, falls back to its parent.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    public class DiContainer
    {
        private static readonly Type[] ListTypes =
        {
            typeof(List<>), typeof(IList<>), typeof(IEnumerable<>), typeof(ICollection<>), typeof(IReadOnlyList<>), typeof(IReadOnlyCollection<>)
        };

        private readonly Dictionary<(Type, object), List<BindInfo>> _bindings = new Dictionary<(Type, object), List<BindInfo>>();
        private readonly List<BindInfo> _pending = new List<BindInfo>();
        private readonly List<BindInfo> _ordered = new List<BindInfo>();
        private readonly List<object> _injectQueue = new List<object>();
        private readonly HashSet<object> _lazyInjected = new HashSet<object>(ReferenceEqualityComparer.Instance);
        private readonly List<Action> _rootActions = new List<Action>();
        private readonly Dictionary<string, Transform> _groups = new Dictionary<string, Transform>();

        internal readonly Dictionary<(Type, object), SignalDeclaration> SignalDeclarations = new Dictionary<(Type, object), SignalDeclaration>();

        public DiContainer(DiContainer parent = null)
        {
            ParentContainer = parent;
            DefaultParent = parent?.DefaultParent;
        }

        internal DiContainer ParentContainer { get; }

        public Transform DefaultParent { get; set; }

        public FromBinder Bind<TContract>()
        {
            return Bind(typeof(TContract));
        }

        public FromBinder Bind(params Type[] contracts)
        {
            return new FromBinder(AddBinding(contracts, null));
        }

        public FromBinder Rebind<TContract>()
        {
            Flush();
            _bindings.Remove((typeof(TContract), null));
            return Bind<TContract>();
        }

        public FromBinder BindInterfacesTo<T>()
        {
            return new FromBinder(AddBinding(typeof(T).GetInterfaces(), typeof(T)));
        }

        public FromBinder BindInterfacesAndSelfTo<T>()
        {
            return BindInterfacesAndSelfTo(typeof(T));
        }

        public FromBinder BindInterfacesAndSelfTo(Type type)
        {
            return new FromBinder(AddBinding(type.GetInterfaces().Append(type), type));
        }

        public FromBinder BindInstance<T>(T instance)
        {
            return Bind<T>().FromInstance(instance);
        }

        public FromBinder BindFactory<TContract, TFactory>() where TFactory : PlaceholderFactory<TContract>
        {
            return AddFactory(typeof(TContract), typeof(TFactory));
        }

        public FromBinder BindFactory<TParam1, TContract, TFactory>() where TFactory : PlaceholderFactory<TParam1, TContract>
        {
            return AddFactory(typeof(TContract), typeof(TFactory), typeof(TParam1));
        }

        public FromBinder BindFactory<TParam1, TParam2, TContract, TFactory>() where TFactory : PlaceholderFactory<TParam1, TParam2, TContract>
        {
            return AddFactory(typeof(TContract), typeof(TFactory), typeof(TParam1), typeof(TParam2));
        }

        public FromBinder BindFactory<TParam1, TParam2, TParam3, TContract, TFactory>()
            where TFactory : PlaceholderFactory<TParam1, TParam2, TParam3, TContract>
        {
            return AddFactory(typeof(TContract), typeof(TFactory), typeof(TParam1), typeof(TParam2), typeof(TParam3));
        }

        public FromBinder BindFactory<TParam1, TParam2, TParam3, TParam4, TContract, TFactory>()
            where TFactory : PlaceholderFactory<TParam1, TParam2, TParam3, TParam4, TContract>
        {
            return AddFactory(typeof(TContract), typeof(TFactory), typeof(TParam1), typeof(TParam2), typeof(TParam3), typeof(TParam4));
        }

        public FromBinder BindMemoryPool<TItem, TPool>() where TPool : MemoryPoolBase<TItem>
        {
            var item = new BindInfo(this);
            item.Contracts.Add(typeof(TItem));
            var pool = AddBinding(new[] { typeof(TPool) }, null);
            pool.Cached = true;
            pool.Setup = p => ((IPoolSetup)p).Setup(item);
            return new FromBinder(item, pool);
        }

        public SignalDeclarationBinder DeclareSignal<TSignal>()
        {
            DeclareSignal(typeof(TSignal), null);
            return new SignalDeclarationBinder();
        }

        public BindSignalBinder<TSignal> BindSignal<TSignal>()
        {
            return new BindSignalBinder<TSignal>(this);
        }

        public void Install<TInstaller>() where TInstaller : InstallerBase
        {
            ((InstallerBase)Instantiate(typeof(TInstaller), null)).InstallBindings();
        }

        public void Inject(object injectable)
        {
            InjectMembers(injectable, null);
        }

        public void QueueForInject(object injectable)
        {
            _injectQueue.Add(injectable);
        }

        public void InjectGameObject(GameObject gameObject)
        {
            InjectGameObject(gameObject, null, null);
        }

        public TContract Resolve<TContract>()
        {
            return (TContract)Resolve(typeof(TContract));
        }

        public T Instantiate<T>(IEnumerable<object> extraArgs = null)
        {
            return (T)Instantiate(typeof(T), extraArgs);
        }

        public T InstantiateComponent<T>(GameObject gameObject) where T : Component
        {
            var component = gameObject.AddComponent<T>();
            InjectMembers(component, null);
            return component;
        }

        public T InstantiatePrefabForComponent<T>(Object prefab)
        {
            return InstantiatePrefabForComponent<T>(prefab, null);
        }

        public T InstantiatePrefabForComponent<T>(Object prefab, Transform parentTransform)
        {
            var go = CreatePrefabInstance(prefab, parentTransform != null ? parentTransform : DefaultParent, null, null, out var wasActive);
            return FinishPrefabForComponent<T>(go, wasActive);
        }

        public T InstantiatePrefabForComponent<T>(Object prefab, Vector3 position, Quaternion rotation, Transform parentTransform)
        {
            var go = CreatePrefabInstance(prefab, parentTransform != null ? parentTransform : DefaultParent, null, (position, rotation), out var wasActive);
            return FinishPrefabForComponent<T>(go, wasActive);
        }

        public GameObject CreateEmptyGameObject(string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(DefaultParent, false);
            return go;
        }

        public DiContainer CreateSubContainer()
        {
            return new DiContainer(this);
        }

        internal object Resolve(Type type, object id = null)
        {
            if (TryResolve(type, id, out var value))
            {
                return value;
            }
            throw new ZenjectException($"Unable to resolve '{type}'" + (id != null ? $" with id '{id}'" : ""));
        }

        internal bool TryResolve(Type type, object id, out object value)
        {
            value = null;
            if (type == typeof(DiContainer) && id == null)
            {
                value = this;
                return true;
            }
            for (var container = this; container != null; container = container.ParentContainer)
            {
                container.Flush();
                if (container._bindings.TryGetValue((type, id), out var infos) && infos.Count > 0)
                {
                    var found = infos.ToArray().SelectMany(i => i.GetInstances(type, null)).Distinct(ReferenceEqualityComparer.Instance).ToList();
                    if (found.Count > 1)
                    {
                        throw new ZenjectException($"Found multiple matches when resolving '{type}'");
                    }
                    value = found.FirstOrDefault();
                    return found.Count == 1;
                }
            }
            var element = type.IsArray ? type.GetElementType()
                : type.IsGenericType && ListTypes.Contains(type.GetGenericTypeDefinition()) ? type.GetGenericArguments()[0] : null;
            if (element == null)
            {
                return false;
            }
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
            foreach (var item in ResolveAll(element, id, false))
            {
                list.Add(item);
            }
            if (type.IsArray)
            {
                var array = Array.CreateInstance(element, list.Count);
                list.CopyTo(array, 0);
                value = array;
            }
            else
            {
                value = list;
            }
            return true;
        }

        internal List<object> ResolveAll(Type type, object id, bool localOnly)
        {
            var result = new List<object>();
            for (var container = this; container != null; container = localOnly ? null : container.ParentContainer)
            {
                container.Flush();
                if (container._bindings.TryGetValue((type, id), out var infos))
                {
                    foreach (var info in infos.ToArray())
                    {
                        result.AddRange(info.GetInstances(type, null));
                    }
                }
            }
            return result;
        }

        internal object Instantiate(Type type, IEnumerable<object> extraArgs)
        {
            Flush();
            var args = TypeValuePair.FromValues(extraArgs);
            var obj = Construct(type, args);
            InjectMembers(obj, args);
            return obj;
        }

        internal object Construct(Type type, List<TypeValuePair> args)
        {
            if (type.IsAbstract || typeof(Component).IsAssignableFrom(type))
            {
                throw new ZenjectException($"Cannot construct '{type}' with new");
            }
            var ctor = InjectTypeInfo.Get(type).Constructor;
            if (ctor == null)
            {
                return Activator.CreateInstance(type);
            }
            var values = ResolveParameters(ctor, args, type);
            return ((ConstructorInfo)ctor.Method).Invoke(BindingFlags.DoNotWrapExceptions, null, values, null);
        }

        internal void InjectMembers(object obj, List<TypeValuePair> args)
        {
            Flush();
            var info = InjectTypeInfo.Get(obj.GetType());
            foreach (var (member, type, attr) in info.Members)
            {
                if (!TypeValuePair.TryPop(args, type, out var value) && !TryResolve(type, attr.Id, out value))
                {
                    if (attr.Optional)
                    {
                        continue;
                    }
                    throw Unresolved(type, attr.Id, obj.GetType());
                }
                if (member is FieldInfo field)
                {
                    field.SetValue(obj, value);
                }
                else
                {
                    ((PropertyInfo)member).SetValue(obj, value);
                }
            }
            foreach (var method in info.Methods)
            {
                var values = ResolveParameters(method, args, obj.GetType());
                method.Method.Invoke(obj, BindingFlags.DoNotWrapExceptions, null, values, null);
            }
        }

        internal void LazyInject(object obj)
        {
            if (obj != null && _lazyInjected.Add(obj))
            {
                if (obj is GameObjectContext context)
                {
                    context.Run(this);
                }
                else
                {
                    InjectMembers(obj, null);
                }
            }
        }

        internal void InjectGameObject(GameObject gameObject, object target, List<TypeValuePair> args)
        {
            var list = new List<MonoBehaviour>();
            CollectInjectables(gameObject, list, null);
            foreach (var mb in list)
            {
                if (mb is GameObjectContext context)
                {
                    context.Run(this);
                }
                else
                {
                    InjectMembers(mb, ReferenceEquals(mb, target) ? args : null);
                }
            }
        }

        // Children first, then the object's own behaviours; a nested GameObjectContext stands for its whole subtree.
        internal static void CollectInjectables(GameObject gameObject, List<MonoBehaviour> list, Context self)
        {
            var behaviours = gameObject.GetComponents<MonoBehaviour>();
            foreach (var mb in behaviours)
            {
                if (mb is GameObjectContext && mb != self)
                {
                    list.Add(mb);
                    return;
                }
            }
            var transform = gameObject.transform;
            for (int i = 0; i < transform.childCount; i++)
            {
                CollectInjectables(transform.GetChild(i).gameObject, list, self);
            }
            foreach (var mb in behaviours)
            {
                if (mb != null && !(mb is Context) && !(mb is MonoKernel))
                {
                    list.Add(mb);
                }
            }
        }

        internal static IEnumerable<Component> ComponentsInChildren(GameObject gameObject, Type type)
        {
            return gameObject.GetComponentsInChildren<Component>(true).Where(type.IsInstanceOfType);
        }

        internal GameObject CreatePrefabInstance(Object prefab, Transform parent, string name, (Vector3, Quaternion)? pose, out bool wasActive)
        {
            if (prefab == null)
            {
                throw new ZenjectException("Tried to instantiate a null prefab");
            }
            Flush();
            var template = prefab as GameObject ?? ((Component)prefab).gameObject;
            wasActive = template.activeSelf;
            if (wasActive)
            {
                template.SetActive(false);
            }
            GameObject go;
            try
            {
                go = pose.HasValue ? Object.Instantiate(template, pose.Value.Item1, pose.Value.Item2, parent) : Object.Instantiate(template, parent);
            }
            finally
            {
                if (wasActive)
                {
                    template.SetActive(true);
                }
            }
            if (name != null)
            {
                go.name = name;
            }
            return go;
        }

        internal Transform TransformGroup(string name)
        {
            if (!_groups.TryGetValue(name, out var group) || group == null)
            {
                group = new GameObject(name).transform;
                group.SetParent(DefaultParent, false);
                _groups[name] = group;
            }
            return group;
        }

        internal void DeclareSignal(Type type, object id)
        {
            if (!SignalDeclarations.ContainsKey((type, id)))
            {
                SignalDeclarations[(type, id)] = new SignalDeclaration();
            }
        }

        internal void AddRootAction(Action action)
        {
            _rootActions.Add(action);
        }

        // Builds the container: injects queued objects, subscribes bound signal handlers and creates NonLazy bindings.
        internal void ResolveRoots()
        {
            Flush();
            FlushInjectQueue();
            foreach (var action in _rootActions)
            {
                action();
            }
            // The kernel is the first root: its managers take every tickable, initializable and disposable object.
            foreach (var type in new[] { typeof(ITickable), typeof(IInitializable), typeof(IDisposable) })
            {
                ResolveAll(type, null, true);
            }
            foreach (var info in _ordered.ToArray())
            {
                if (info.NonLazy)
                {
                    foreach (var contract in info.Contracts)
                    {
                        info.GetInstances(contract, null);
                    }
                }
            }
            FlushInjectQueue();
        }

        private void FlushInjectQueue()
        {
            while (_injectQueue.Count > 0)
            {
                var obj = _injectQueue[0];
                _injectQueue.RemoveAt(0);
                LazyInject(obj);
            }
        }

        private T FinishPrefabForComponent<T>(GameObject go, bool wasActive)
        {
            var component = ComponentsInChildren(go, typeof(T)).FirstOrDefault();
            if (component == null)
            {
                throw new ZenjectException($"Prefab '{go.name}' has no component '{typeof(T)}'");
            }
            InjectGameObject(go, component, null);
            if (wasActive)
            {
                go.SetActive(true);
            }
            return (T)(object)component;
        }

        private FromBinder AddFactory(Type contract, Type factory, params Type[] parameters)
        {
            var item = new BindInfo(this) { FactoryParams = parameters };
            item.Contracts.Add(contract);
            var outer = AddBinding(new[] { factory }, null);
            outer.Cached = true;
            outer.Setup = f => ((IPlaceholderFactory)f).Creator = values => item.Create(contract, values);
            return new FromBinder(item, outer);
        }

        private BindInfo AddBinding(IEnumerable<Type> contracts, Type concrete)
        {
            Flush();
            var info = new BindInfo(this) { Concrete = concrete };
            info.Contracts.AddRange(contracts);
            _pending.Add(info);
            return info;
        }

        private void Flush()
        {
            foreach (var info in _pending)
            {
                foreach (var contract in info.Contracts)
                {
                    if (!_bindings.TryGetValue((contract, info.Id), out var list))
                    {
                        list = new List<BindInfo>();
                        _bindings[(contract, info.Id)] = list;
                    }
                    list.Add(info);
                }
                _ordered.Add(info);
            }
            _pending.Clear();
        }

        private object[] ResolveParameters(InjectMethod method, List<TypeValuePair> args, Type owner)
        {
            var values = new object[method.Parameters.Length];
            for (int i = 0; i < values.Length; i++)
            {
                var p = method.Parameters[i];
                var attr = method.Attributes[i];
                if (TypeValuePair.TryPop(args, p.ParameterType, out var value) || TryResolve(p.ParameterType, attr?.Id, out value))
                {
                    values[i] = value;
                }
                else if (p.HasDefaultValue)
                {
                    values[i] = p.DefaultValue;
                }
                else if (attr != null && attr.Optional)
                {
                    values[i] = p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null;
                }
                else
                {
                    throw Unresolved(p.ParameterType, attr?.Id, owner);
                }
            }
            return values;
        }

        private static ZenjectException Unresolved(Type type, object id, Type owner)
        {
            return new ZenjectException($"Unable to resolve '{type}'" + (id != null ? $" with id '{id}'" : "") + $" while injecting '{owner}'");
        }
    }
}
