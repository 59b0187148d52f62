/*
 * Holds a reference to an event method, stored by id, together with its named string arguments,
 * and resolves that id to a MethodInfo through reflection. Candidate methods are those marked with
 * the EventMethod attribute. When no invoker type has been set, they come from every
 * EventTriggerSignal subclass; they also always come from the invoker type, which falls back to
 * GameConsoleCommandHandler. Both the dropdown list and UpdateParameters rely on this lookup, and
 * UpdateParameters keeps the argument list in step with the resolved method's parameters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using EventsSystem.EventMethods.Attributes;
using EventsSystem.Triggers;
using JetBrains.Annotations;
using Newtonsoft.Json;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.Serialization;
using Utilities.Extensions;

namespace EventsSystem.EventMethods
{
    [Serializable]
    public class EventMethodData
    {
        /// <summary>
        /// Holds the EventMethod attribute id of the chosen method, not its C# name; GetMethodInfo
        /// matches it against attribute ids.
        /// </summary>
        [FormerlySerializedAs("Method")] public string Name;

        [Serializable]
        public struct Parameter
        {
            public string Name;
            /// <summary>
            /// A null Value is reported as an empty string by GetParameter, so callers can tell an
            /// unset value from a missing parameter.
            /// </summary>
            public string Value;
        }

        public List<Parameter> Parameters = new List<Parameter>();

        /// <summary>
        /// Excluded from both Unity and JSON serialization, so it must be set again through
        /// SetInvokerType after loading; until then lookups use the trigger classes plus the
        /// default invoker.
        /// </summary>
        [NonSerialized, JsonIgnore] private Type _invokerType;
        
        /// <summary>
        /// Returns an empty string if the parameter has no value and null if there is no parameter with the given name.
        /// </summary>
        public string GetParameter(string name)
        {
            foreach (var Parameter in Parameters)
            {
                if (Parameter.Name == name)
                {
                    if (Parameter.Value == null) return string.Empty;
                    return Parameter.Value;
                }
            }

            return null;
        }

        public void SetInvokerType(Type type) => _invokerType = type;
        
        #region UI

        private bool HasParameters() => Parameters.IsNullOrEmpty() == false;

        /// <summary>
        /// Reused across calls: each GetMethodNames call clears and refills it, so the returned
        /// enumerable is the same instance every time.
        /// </summary>
        [NonSerialized] private ValueDropdownList<string> _methodsNamesBuffer = new ValueDropdownList<string>();

        private IEnumerable GetMethodNames()
        {
            _methodsNamesBuffer.Clear();

            // Labels join the trigger name, return type name and id with slashes, while the stored
            // value is the bare id, so the same id on two triggers gives two entries with one
            // value.
            if (_invokerType == null)
            {
                var triggerInheritors = typeof(EventTriggerSignal).GetInheritedClasses();
                foreach (var trigger in triggerInheritors)
                {
                    var methodInfos = trigger.GetMethodsWithAttribute<EventMethod>();
                    foreach (var methodInfo in methodInfos)
                    {
                        var methodId = methodInfo.GetCustomAttribute<EventMethod>().Id;
                        _methodsNamesBuffer.Add(trigger.Name + '/' + methodInfo.ReturnType.Name + '/' + methodId, methodId);
                    }
                }
            }
            
            // Runs whether or not triggers were listed; with no invoker type set, this appends the
            // GameConsoleCommandHandler methods after the trigger ones.
            var invokerType = GetInvokerType();
            var invokerMethodInfos = invokerType.GetMethodsWithAttribute<EventMethod>();
            foreach (var methodInfo in invokerMethodInfos)
            {
                var methodId = methodInfo.GetCustomAttribute<EventMethod>().Id;
                
                _methodsNamesBuffer.Add(methodInfo.ReturnType.Name + '/' + methodId, methodId);
            }

            return _methodsNamesBuffer;
        }

        /// <summary>
        /// returns null if did not find method with same id
        /// </summary>
        [CanBeNull]
        public MethodInfo GetMethodInfo(string id)
        {
            // Search order matches GetMethodNames: trigger classes first, then the invoker type,
            // and the first attribute id equal to the argument wins.
            if (_invokerType == null)
            {
                var triggerInheritors = typeof(EventTriggerSignal).GetInheritedClasses();
                foreach (var trigger in triggerInheritors)
                {
                    var methodInfos = trigger.GetMethodsWithAttribute<EventMethod>();
                    foreach (var methodInfo in methodInfos)
                    {
                        if (methodInfo.GetCustomAttribute<EventMethod>().Id.Equals(id)) return methodInfo;
                    }
                }
            }
            
            var invokerType = GetInvokerType();
            var invokerMethodInfos = invokerType.GetMethodsWithAttribute<EventMethod>();
            foreach (var methodInfo in invokerMethodInfos)
            {
                if (methodInfo.GetCustomAttribute<EventMethod>().Id.Equals(id)) return methodInfo;
            }
            
            return null;
        }

        private void UpdateParameters()
        {
            // An unset name means no method is selected, so the argument list is left untouched.
            if (string.IsNullOrEmpty(Name)) return;
            
            var methodInfo = GetMethodInfo(Name);
            if (methodInfo == null)
            {
                Debug.LogError("Didn't found method with name " + Name);
                return;
            }
            
            var methodParameters = methodInfo.GetParameters();

            // Removal walks backwards so RemoveAt does not shift entries not yet checked. Example:
            // for a method taking (a, b) with stored entries [a, c], c is dropped here and b is
            // appended below, giving [a, b] with a's value kept.
            if (HasParameters())
            {
                // Remove parameters, that is unused anymore
                for (int i = Parameters.Count - 1; i >= 0; i--)
                {
                    var parameter = Parameters[i];
                    bool isNotContains = true;
                    foreach (var methodParameter in methodParameters)
                    {
                        if (methodParameter .Name == parameter.Name)
                        {
                            isNotContains = false;
                            break;
                        }
                    }

                    if(isNotContains) Parameters.RemoveAt(i);
                }
            }

            // Add new parameters
            foreach (var methodParameter in methodParameters)
            {
                // GetParameter returns null only when no entry has this name; an existing entry
                // with a null Value comes back as empty, so it is not added twice.
                if (GetParameter(methodParameter.Name) == null)
                {
                    Parameters.Add(new Parameter()
                    {
                        Name = methodParameter.Name
                    });
                }
            }
        }
        
        #endregion

        public Type GetInvokerType()
        {
            // Without an explicit invoker, console command handlers supply the methods.
            if (_invokerType != null) return _invokerType;
            return typeof(Commands.GameConsoleCommandHandler);
        }
    }
}
