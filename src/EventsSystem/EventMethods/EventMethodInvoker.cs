/*
 * Runs console-command actions and evaluates command conditions by calling methods tagged with the
 * EventMethod attribute. Each run first fills shared per-instance buffers: the searched objects
 * for each EventObject, stored by position and mapped from its id. A call looks the method name up
 * per invoker in a cached table. It prefers an optimized method taking a Parameter array and a
 * WrappedBool, and otherwise invokes the tagged method by reflection, converting string parameters
 * and resolving object parameters from the buffers. The buffers and argument holders are reused
 * across calls, so one instance runs one action or check at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using Event = EventsSystem.Conditions.Condition.EventConditionMethod;
using Gameplay.Units;
using EventsSystem.EventMethods.Attributes;
using Gameplay.ObjectsSearching;
using Gameplay.Buildings;
using Commands;
using System.Reflection;
using EventsSystem.Actions;
using EventsSystem.Conditions;
using EventMethod = EventsSystem.EventMethods.Attributes.EventMethod;
using Utilities.Extensions;
using Zenject;

namespace EventsSystem.EventMethods
{
    public class EventMethodInvoker
    {
        /// <summary>
        /// Used only to name the handler type in the not-found log.
        /// </summary>
        private readonly Type _invokerType;
        private readonly ObjectsFinder _objectsFinder;
        
        /// <summary>
        /// One result list per EventObject position, cleared and refilled between runs rather than
        /// rebuilt. It only grows, so slots past the current object count keep results from an
        /// earlier, longer object list.
        /// </summary>
        private readonly List<List<ISearchableObject>> _eventObjectsResult = new List<List<ISearchableObject>>();
        /// <summary>
        /// Maps an EventObject id to its position. A repeated id keeps the earlier index.
        /// </summary>
        private readonly Dictionary<string, int> _idToIndex = new Dictionary<string, int>();
        /// <summary>
        /// Targets searched in order for a method name. The console command handler is added first,
        /// so its methods win over an additional invoker's method of the same name.
        /// </summary>
        private readonly List<object> _invokers = new List<object>();
        /// <summary>
        /// Shared argument array for optimized calls: slot 0 holds the Parameter array and slot 1
        /// the result holder.
        /// </summary>
        private readonly object[] _paramBuffer = new object[2];

        private readonly EventMethod.WrappedBool _wrappedBool = new EventMethod.WrappedBool();

        public EventMethodInvoker(ObjectsFinder objectsFinder)
        {
            _objectsFinder = objectsFinder;
            _invokerType = typeof(GameConsoleCommandHandler);
        }

        /// <summary>
        /// Runs every entry in Actions in order and ignores each outcome. A method that fails is
        /// logged, and the remaining entries still run.
        /// </summary>
        public void RunAction(ActionDraft actionDraft)
        {
            _invokers.Clear();
            _invokers.Add(GameConsoleCommandHandler.Instance);

            if (actionDraft.actionType != ActionType.ConsoleCommand)
            {
                Debug.LogError("Can't run non ConsoleCommand");
                return;
            }

            FindObjects(actionDraft.Objects);
            
            foreach (var action in actionDraft.Actions)
            {
                RunMethod(action, out _);
            }
        }

        /// <summary>
        /// additionalInvokers is added even when null; RunMethod skips null entries, so it only
        /// widens the search when given. The groups act as alternatives: the first group whose
        /// calls all pass returns true, and a condition with no groups returns false.
        /// </summary>
        public bool CheckCondition(Condition condition, object additionalInvokers = null)
        {
            _invokers.Clear();
            _invokers.Add(GameConsoleCommandHandler.Instance);
            _invokers.Add(additionalInvokers);

            if (condition.conditionType != ConditionType.Command)
            {
                Debug.LogError("Can't run non Command");
                return false;
            }

            FindObjects(condition.Objects);

            for (int i = 0; i < condition.ConditionGroups.Length; i++)
            {
                var group = condition.ConditionGroups[i];
                if (RunConditionGroup(group.Conditions))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Fills result list i with the objects matching the i-th specification, so a parameter
        /// value naming an id resolves to that list through _idToIndex.
        /// </summary>
        private void FindObjects(List<EventObject> objects)
        {
            if (objects.Count == 0)
            {
                return;
            }
            
            _idToIndex.Clear();
            
            for (int i = 0; i < objects.Count; i++)
            {
                // New lists are added only when there are more objects than any earlier run
                // needed. Existing lists are cleared and refilled.
                if (_eventObjectsResult.Count <= i)
                {
                    _eventObjectsResult.Add(new List<ISearchableObject>());
                }
                else
                {
                    _eventObjectsResult[i].Clear();
                }

                _objectsFinder.Find(objects[i].SearchSpecification, _eventObjectsResult[i]);
                
                string id = objects[i].Id;
                if (!_idToIndex.ContainsKey(id)) _idToIndex.Add(id, i);
            }
        }

        /// <summary>
        /// Every call must both run and yield true after negation, and the first failure ends the
        /// group; an empty group passes. For example, if A returns false with Negation set and B
        /// returns true, both count as true and the group passes. A method that cannot be run fails
        /// the group even when negated.
        /// </summary>
        private bool RunConditionGroup(Event[] conditions)
        {
            foreach (var condition in conditions)
            {
                if (RunMethod(condition.EventMethodData, out bool result))
                {
                    result = condition.Negation ? !result : result;

                    if (!result)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Makes two passes over the invokers. First, any invoker with an optimized version of the
        /// name wins; then the first invoker with a tagged method of that name is used. The return
        /// value says whether a method ran, and result carries its outcome.
        /// </summary>
        private bool RunMethod(EventMethodData action, out bool result)
        {
            result = false;

            foreach (var invoker in _invokers)
            {
                if(invoker == null) continue;

                var cache = EventMethodsCacheContainer.GetCache(invoker.GetType());

                // The cache fills ParametersMap and OptimizedMethodInfo together, so a hit here
                // also has a parameter array.
                if (cache.OptimizedMethodInfo.TryGetValue(action.Name, out MethodInfo optimizedMethod))
                {
                    var parameters = cache.ParametersMap[action.Name];

                    try
                    {
                        // The cached Parameter objects are shared by every call of this name and
                        // are overwritten on each call.
                        for (var index = 0; index < parameters.Length; index++)
                        {
                            AssignValues(parameters[index], action);
                        }

                        _paramBuffer[0] = parameters;
                        _paramBuffer[1] = _wrappedBool;

                        optimizedMethod.Invoke(invoker, _paramBuffer);
                    }
                    catch (Exception e)
                    {
                        // As on the reflective path, a missing object id or a throwing body
                        // counts as a method that could not be run.
                        Debug.LogError(e);
                        return false;
                    }

                    // The optimized method must write _wrappedBool.Value, because the holder is
                    // shared between calls and is not reset here.
                    result = _wrappedBool.Value;

                    return true;
                }
            }
            
            foreach (var invoker in _invokers)
            {
                if(invoker == null) continue;
                
                // Checks the cached table first, then falls back to GetEventMethod on the
                // invoker's type.
                var methodInfo = EventMethodsCacheContainer.GetCache(invoker.GetType())
                    .GetEventMethod(action.Name) ?? invoker.GetType().GetEventMethod(action.Name);
                
                if (methodInfo != null)
                {
                    return RunMethod(action, ref result, methodInfo, invoker);
                }
            }
            
            return false;
        }

        /// <summary>
        /// Builds arguments by parameter name. A searchable type takes the first object found for
        /// the EventObject id given as that parameter's value. A generic type whose argument is
        /// searchable takes the whole list cast to that type. Any other parameter is converted from
        /// its string value.
        /// </summary>
        private bool RunMethod(EventMethodData action, ref bool result, MethodInfo methodInfo, object invoker)
        {
            if (methodInfo == null)
            {
                Debug.LogError($"Couldn't find event method {action.Name} in type {_invokerType.Name}");
                return false;
            }

            var parameterInfos = methodInfo.GetParameters();
            object[] methodParameters = null;
            
            try
            {
                if (parameterInfos.Length != 0)
                {
                    // Arrays come from a pool keyed by length and are returned in finally,
                    // including after a failure or an early return.
                    methodParameters = ArrayPool<object>.GetPool(parameterInfos.Length).Spawn();

                    for (var i = 0; i < parameterInfos.Length; i++)
                    {
                        var parameterInfo = parameterInfos[i];

                        // Example: a Group parameter named g whose action value is "g1" gets the
                        // first object found for the EventObject with id "g1", or null when none
                        // matched.
                        if (_objectsFinder.SearchableTypes.Contains(parameterInfo.ParameterType))
                        {
                            methodParameters[i] = _eventObjectsResult[_idToIndex[action.GetParameter(parameterInfo.Name)]]
                                .FirstOrDefault();
                        }
                        else if (parameterInfo.ParameterType.IsGenericType)
                        {
                            if (_objectsFinder.SearchableTypes.Contains(parameterInfo.ParameterType.GenericTypeArguments[0]))
                            {
                                Type type = parameterInfo.ParameterType.GenericTypeArguments[0];
                                List<ISearchableObject> list = _eventObjectsResult[_idToIndex[action.GetParameter(parameterInfo.Name)]];

                                methodParameters[i] = Cast(list, type);
                            }
                        }
                        else
                        {
                            methodParameters[i] = action.GetParameter(parameterInfo.Name).Convert(parameterInfo.ParameterType);
                        }

                        // A missing object, an unsupported cast or a failed conversion stops the
                        // call, which then reports that it could not run.
                        if (methodParameters[i] == null)
                        {
                            LogPrinter.PrintLogWarningEditor($"Finding object {parameterInfo.Name} in {methodInfo.Name} failed", null, null, true);
                            return false;
                        }
                    }
                }

                object returnObject = methodInfo.Invoke(invoker, methodParameters);

                // A bool return becomes the result. Any other return type counts as success with
                // result true.
                if (methodInfo.ReturnType == typeof(bool))
                {
                    result = (bool)returnObject;
                    return true;
                }

                result = true;
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return false;
            }
            finally
            {
                if (parameterInfos.Length != 0) ArrayPool<object>.GetPool(parameterInfos.Length).Despawn(methodParameters);
            }
        }

        /// <summary>
        /// Fills one cached Parameter for the optimized path. Object parameters get the whole found
        /// list, and plain ones get the raw string for the method to parse. A generic parameter
        /// whose type argument is not searchable gets neither and keeps its earlier values.
        /// </summary>
        private void AssignValues(EventMethod.Parameter parameter, EventMethodData action)
        {
            var paramInfo = parameter.Info;

            if (_objectsFinder.SearchableTypes.Contains(paramInfo.ParameterType))
            {
                parameter.SearchableObjects = _eventObjectsResult[_idToIndex[action.GetParameter(paramInfo.Name)]];
                return;
            }

            if (paramInfo.ParameterType.IsGenericType)
            {
                if (_objectsFinder.SearchableTypes.Contains(parameter.GenericTypeArguments[0]))
                {
                    parameter.SearchableObjects = _eventObjectsResult[_idToIndex[action.GetParameter(paramInfo.Name)]];
                    return;
                }
                
            }
            else
            {
                parameter.Value = action.GetParameter(paramInfo.Name);
            }
        }

        /// <summary>
        /// Turns the found list into a sequence of the parameter's element type; ISearchableObject
        /// gets the list itself. An unlisted type yields null, which makes the caller fail the
        /// call. Enumerable.Cast is lazy, so a mismatched element throws only when the method
        /// enumerates the sequence.
        /// </summary>
        private object Cast(List<ISearchableObject> searchableObjects, Type type)
        {
            if (type == typeof(ISearchableObject))
            {
                return searchableObjects;
            }
            
            if (type == typeof(Group))
            {
                return searchableObjects.Cast<Group>();
            }

            if (type == typeof(Building))
            {
                return searchableObjects.Cast<Building>();
            }

            if (type == typeof(Gameplay.Rebuilding.Farmlands.Farmland))
            {
                return searchableObjects.Cast<Gameplay.Rebuilding.Farmlands.Farmland>();
            }
            
            if (type == typeof(Gameplay.Rebuilding.Towers.Tower))
            {
                return searchableObjects.Cast<Gameplay.Rebuilding.Towers.Tower>();
            }

            if (type == typeof(Gameplay.Vehicles.Vehicle))
            {
                return searchableObjects.Cast<Gameplay.Vehicles.Vehicle>();
            }
            
            if (type == typeof(Gameplay.Rebuilding.Walls.Wall))
            {
                return searchableObjects.Cast<Gameplay.Rebuilding.Walls.Wall>();
            }

            return null;
        }
    }
    
    /// <summary>
    /// Builds each type's cache on first request and returns the same instance afterwards, for the
    /// life of the process.
    /// </summary>
    public static class EventMethodsCacheContainer
    {
        private static readonly Dictionary<Type, EventMethodsCache> Caches = new Dictionary<Type, EventMethodsCache>();

        public static EventMethodsCache GetCache<T>()
        {
            return GetCache(typeof(T));
        }
        
        public static EventMethodsCache GetCache(Type type)
        {
            if (Caches.TryGetValue(type, out var value))
            {
                return value;
            }
            else
            {
                var eventCache = new EventMethodsCache(type);

                Caches.Add(type, eventCache);
                
                return eventCache;
            }
        }
    }

    /// <summary>
    /// Indexes one type's tagged methods by attribute id. Dictionary.Add throws on a repeated id,
    /// so two methods sharing an id make cache creation fail.
    /// </summary>
    public sealed class EventMethodsCache
    {
        private readonly Dictionary<string, MethodInfo> _eventsMethods = new Dictionary<string, MethodInfo>();
        public readonly Dictionary<string, EventMethod.Parameter[]> ParametersMap = new Dictionary<string, EventMethod.Parameter[]>();
        public readonly Dictionary<string, MethodInfo> OptimizedMethodInfo = new Dictionary<string, MethodInfo>();

        public EventMethodsCache(Type type)
        {
            var methodsWithAttribute = type.GetMethodsWithAttribute<EventMethod>();
            
            foreach (var method in methodsWithAttribute)
            {
                var attribute = method.GetCustomAttribute<EventMethod>();
                
                _eventsMethods.Add(attribute.Id, method);
                
                // Only ids whose optimized method was resolved get entries here. Their Parameter
                // array comes from the tagged method's own signature, not from the optimized
                // method's.
                if (attribute.OptimizedMethodInfo != null)
                {
                    ParametersMap.Add(attribute.Id, method.GetParameters().ToParameters());
                    OptimizedMethodInfo.Add(attribute.Id, attribute.OptimizedMethodInfo);
                }
            }
        }

        [CanBeNull]
        public MethodInfo GetEventMethod(string id)
        {
            return _eventsMethods.TryGetValue(id, out var method) ? method : null;
        }
    }

    /// <summary>
    /// Pairs an id that method parameters refer to with the search used to find its objects.
    /// </summary>
    [Serializable]
    public class EventObject
    {
        public string Id;
        public ObjectsSearchSpecification SearchSpecification;
    }
}
