/*
 * The constructor binds the configs, map data, position mapper, servers config, request
 * dispatchers, POI provider and one shared MapObjectsHolder; BindGenerator records generator types
 * in order. Build creates every listed generator, resolving constructor parameters and
 * [GeneratorInject] fields through Resolve, which may create and append more generators. It then
 * makes one chain part per generator, whose Order is its list position and whose dependencies are
 * the generators it received. Last it registers bound objects with an Apply method as holder
 * modifiers, and hands the parts and the holder to a new MapGenerator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MapOperator.Runtime.Configs;
using MapOperator.Runtime.Data;
using MapOperator.Runtime.Generators.Interfaces;
using MapOperator.Runtime.Geography.PositionMappers;
using MapOperator.Runtime.MapObjects;
using MapOperator.Runtime.Providers.Downloaders;
using MapOperator.Runtime.Providers.Poi;
using MapOperator.Runtime.Utils.Attributes;
using UnityEngine;
using Object = UnityEngine.Object;

namespace MapOperator.Runtime.Generators.Runners
{
    /// <summary>
    /// Collects the services and generators of a map generation. Build creates each generator
    /// through its constructor, fills its [GeneratorInject] fields from the bindings and runs every
    /// generator after the generators it receives. Generators that are asked for but not bound are
    /// created too; components that are not bound are looked up among the active objects of the
    /// scene.
    /// </summary>
    public class MapGeneratorBuilder
    {
        /// <summary>
        /// DeclaredOnly returns only the fields declared by one class. The hierarchy walks below
        /// therefore visit each level's private fields exactly once.
        /// </summary>
        private const BindingFlags FieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>
        /// Keyed both by bound type and by concrete type. Created generators and found components
        /// are added later, so one object can appear under several keys.
        /// </summary>
        private readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();
        private readonly List<Type> _generatorTypes = new List<Type>();
        private readonly Dictionary<Type, Generator> _generators = new Dictionary<Type, Generator>();
        /// <summary>
        /// Generators each generator received through its constructor or its injected fields; they
        /// become the chain part's dependencies.
        /// </summary>
        private readonly Dictionary<Generator, HashSet<Generator>> _dependencies = new Dictionary<Generator, HashSet<Generator>>();
        /// <summary>
        /// Types whose constructor is being resolved right now; finding one again means a
        /// constructor cycle.
        /// </summary>
        private readonly HashSet<Type> _creating = new HashSet<Type>();
        private readonly MapGeneratorConfigs _configs;
        private readonly MapConfig _mapConfig;
        private readonly MapObjectsHolder _holder = new MapObjectsHolder();

        /// <summary>
        /// Also exposes the generators and components added during Build.
        /// </summary>
        public IReadOnlyDictionary<Type, object> InstantiatedTypes => _instances;

        public MapGeneratorBuilder(MapGeneratorConfigs configs, MapData mapData, IPositionMapper positionMapper, ServersConfig serversConfig, IUsedPoiProvider poiProvider)
        {
            _configs = configs;
            // Without configs a fresh MapConfig with default values is used.
            if (configs != null)
            {
                BindInstance(configs);
                // Null entries are skipped; a later config with the same type replaces an earlier
                // one.
                foreach (var config in configs.Configs.Where(c => c != null))
                {
                    BindInstance(config);
                }

                _mapConfig = configs.GetConfig<MapConfig>();
            }
            else
            {
                _mapConfig = ScriptableObject.CreateInstance<MapConfig>();
            }

            BindInstance(_mapConfig);
            BindInstance(mapData);
            // The tile grid is bound only when the map data has one.
            if (mapData?.TileGrid != null)
            {
                BindInstance(mapData.TileGrid);
            }

            BindInstance(positionMapper);
            BindInstance(serversConfig);
            var requestsDispatcher = new RequestsDispatcher(serversConfig);
            BindInstance(requestsDispatcher);
            // Bound under the interface too, so both the class and IRequestsDispatcher resolve to
            // the same object.
            BindInstance<IRequestsDispatcher>(requestsDispatcher);
            BindInstance(new DataRequestsDispatcher(requestsDispatcher));
            BindInstance(poiProvider);
            BindInstance(_holder);
        }

        /// <summary>
        /// Binds the instance under T and under its own type.
        /// </summary>
        public MapGeneratorBuilder BindInstance<T>(T instance)
        {
            // Null is ignored, so the type stays unbound and Resolve can still find or create a
            // value for it.
            if (instance == null)
            {
                return this;
            }

            // Binding a type again replaces the previous instance.
            _instances[typeof(T)] = instance;
            _instances[instance.GetType()] = instance;
            return this;
        }

        public MapGeneratorBuilder BindGenerator<T>() where T : Generator
        {
            // A repeated type keeps its first position, which sets its Order in the run.
            if (!_generatorTypes.Contains(typeof(T)))
            {
                _generatorTypes.Add(typeof(T));
            }

            return this;
        }

        public MapGeneratorBuilder BindGenerator<T>(bool condition) where T : Generator
        {
            return condition ? BindGenerator<T>() : this;
        }

        /// <summary>
        /// True: generators add what they create to the map data; false: they rebuild saved objects.
        /// </summary>
        public MapGeneratorBuilder SetGenerationMode(bool generationMode)
        {
            // This changes the bound MapConfig itself, so every generator holding that config sees
            // the new mode.
            _mapConfig.GenerationMode = generationMode;
            return this;
        }

        public MapGenerator Build()
        {
            // An index loop, because Resolve can append generator types during the loop; the
            // appended types are then created and injected in later iterations.
            for (int i = 0; i < _generatorTypes.Count; i++)
            {
                // GetOrCreateGenerator returns the existing instance when the type was already
                // created as another generator's dependency.
                Inject(GetOrCreateGenerator(_generatorTypes[i]));
            }

            var order = new List<GeneratorChainPart>();
            foreach (var type in _generatorTypes)
            {
                var generator = _generators[type];
                // Order is the position in the type list: bound generators first, then those added
                // by Resolve.
                var part = new GeneratorChainPart(generator, order.Count);
                part.Dependencies.AddRange(_dependencies[generator]);
                order.Add(part);
            }

            // Runs after injection, so configs and components bound during Resolve can become
            // modifiers too.
            RegisterModifiers();
            return new MapGenerator(new GeneratorChainsFactory(order), _holder);
        }

        /// <summary>
        /// Every bound object with a public Apply(MapObject) method modifies the generated objects,
        /// except one that another such object holds in a field: the holder applies it itself.
        /// </summary>
        private void RegisterModifiers()
        {
            var modifiers = new List<(object Instance, MethodInfo Apply)>();
            // Distinct because one object is stored under several keys and would otherwise be
            // registered more than once.
            foreach (var instance in _instances.Values.Distinct().ToList())
            {
                // Needs a public instance Apply taking exactly a MapObject; generators are
                // excluded even if they have one.
                var apply = instance.GetType().GetMethod("Apply", BindingFlags.Instance | BindingFlags.Public, null, new[] { typeof(MapObject) }, null);
                if (apply != null && !(instance is Generator))
                {
                    modifiers.Add((instance, apply));
                }
            }

            foreach (var (instance, apply) in modifiers)
            {
                // If modifier A holds B in a field, only A is registered, so B is not applied
                // twice.
                if (!modifiers.Any(m => !ReferenceEquals(m.Instance, instance) && HoldsInField(m.Instance, instance)))
                {
                    // Invoked through reflection, so an exception thrown by Apply arrives wrapped
                    // in a TargetInvocationException.
                    _holder.AddModifier(mapObject => apply.Invoke(instance, new object[] { mapObject }));
                }
            }
        }

        private static bool HoldsInField(object holder, object value)
        {
            // Checks the class and each base class up to object, so private fields of base classes
            // count too.
            for (var type = holder.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                if (type.GetFields(FieldFlags).Any(f => ReferenceEquals(f.GetValue(holder), value)))
                {
                    return true;
                }
            }

            return false;
        }

        private Generator GetOrCreateGenerator(Type type)
        {
            if (_generators.TryGetValue(type, out var existing))
            {
                return existing;
            }

            // HashSet.Add returns false when the type is already being constructed higher up the
            // call chain.
            if (!_creating.Add(type))
            {
                throw new InvalidOperationException($"Generator {type.Name} depends on itself through its constructor");
            }

            var dependencies = new HashSet<Generator>();
            // The constructor with the most parameters is used, public or not; among equal counts
            // the first one that reflection returns wins.
            var constructor = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .OrderByDescending(c => c.GetParameters().Length).First();
            var arguments = constructor.GetParameters().Select(p =>
            {
                var value = Resolve(p.ParameterType);
                if (value is Generator generator)
                {
                    dependencies.Add(generator);
                }

                // A parameter that cannot be resolved gets its declared default value, or null
                // when it has none.
                return value ?? (p.HasDefaultValue ? p.DefaultValue : null);
            }).ToArray();
            var created = (Generator)constructor.Invoke(arguments);
            _creating.Remove(type);
            _generators[type] = created;
            _dependencies[created] = dependencies;
            // Stored under its exact type, so later Resolve calls for it hit the first branch.
            _instances[type] = created;
            return created;
        }

        private object Resolve(Type type)
        {
            // An exact type match has precedence over all other lookups.
            if (_instances.TryGetValue(type, out var instance))
            {
                return instance;
            }

            // A listed generator type assignable to the requested type, such as a subclass asked
            // for by its base type; the first in list order wins.
            var generatorType = _generatorTypes.FirstOrDefault(type.IsAssignableFrom);
            if (generatorType != null)
            {
                return GetOrCreateGenerator(generatorType);
            }

            // A concrete generator type that is not bound is appended to the list, so Build
            // injects it and runs it after the bound ones.
            if (typeof(Generator).IsAssignableFrom(type) && !type.IsAbstract)
            {
                _generatorTypes.Add(type);
                return GetOrCreateGenerator(type);
            }

            // Any bound instance compatible with the type; with several matches it is whichever
            // the dictionary yields first.
            var assignable = _instances.Values.FirstOrDefault(type.IsInstanceOfType);
            if (assignable != null)
            {
                return assignable;
            }

            if (typeof(Component).IsAssignableFrom(type))
            {
                // FindObjectOfType only returns active objects. A found component is cached, but a
                // miss is not, so the scene is searched again next time.
                var component = Object.FindObjectOfType(type);
                if (component != null)
                {
                    _instances[type] = component;
                    return component;
                }

                return null;
            }

            // A config missing from the bound configs is created with default values and bound, so
            // later requests share that same instance.
            if (typeof(GeneratorConfig).IsAssignableFrom(type) && !type.IsAbstract)
            {
                var config = _configs != null ? _configs.GetConfig(type) : null;
                config ??= (GeneratorConfig)ScriptableObject.CreateInstance(type);
                BindInstance(config);
                return config;
            }

            // Anything else resolves to null. A required field then throws in Inject, and a
            // constructor parameter falls back to its default.
            return null;
        }

        private void Inject(Generator generator)
        {
            // Base classes are included, so fields such as MapData in OsmObjectsPlacementGenerator
            // are filled for every subclass.
            for (var type = generator.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(FieldFlags))
                {
                    var attribute = field.GetCustomAttribute<GeneratorInjectAttribute>();
                    if (attribute == null)
                    {
                        continue;
                    }

                    var value = Resolve(field.FieldType);
                    // Only a field whose attribute is Required stops the build when unresolved;
                    // others are set to null.
                    if (value == null && attribute.Required)
                    {
                        throw new InvalidOperationException($"{generator.GetType().Name} needs {field.FieldType.Name}, which is not bound");
                    }

                    field.SetValue(generator, value);
                    // A generator resolving to itself is not recorded, so it never waits on
                    // itself.
                    if (value is Generator dependency && dependency != generator)
                    {
                        // The dependency set exists because Inject only receives generators from
                        // GetOrCreateGenerator, which creates the set.
                        _dependencies[generator].Add(dependency);
                    }
                }
            }
        }
    }
}
