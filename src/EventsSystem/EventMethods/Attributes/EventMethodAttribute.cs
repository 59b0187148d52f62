using System;
using System.Reflection;
using JetBrains.Annotations;
using UnityEngine;

namespace EventsSystem.EventMethods.Attributes
{
    [AttributeUsage(AttributeTargets.Method, Inherited = true)]
    [MeansImplicitUse]
    public class EventMethod : Attribute
    {
        public readonly string Id;
        public readonly MethodInfo OptimizedMethodInfo;

        public EventMethod(string id)
        {
            Id = id;
        }
        
        /// <summary>
        /// The optimized method gets parameters already parsed, as well as referenced searchable objects.
        /// It has to take (Parameter[] parameters, WrappedBool result) and write its result to result.Value.
        /// In case a parameter has some value, it is in the field "Value".
        /// In case it has reference to searchable objects, they are in the field "SearchableObjects".
        /// You would have to convert them manually to a specific type. For example Vehicle or Group. 
        /// </summary>
        public EventMethod(string id, Type type, string optimizedMethod)
        {
            Id = id;
            // Looked up by exact signature (Parameter[], WrappedBool) among static and instance,
            // public and non-public methods.
            OptimizedMethodInfo = type.GetMethod(
                optimizedMethod,
                BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance,
                null, 
                new[] { typeof(Parameter[]), typeof(WrappedBool) },
                null);

            if (OptimizedMethodInfo == null)
            {
                Debug.LogError($"EventMethod {id} has defined optimized method, but couldn't find method info");
            }
        }
        
        public class Parameter
        {
            public readonly ParameterInfo Info;
            public readonly Type[] GenericTypeArguments;

            public System.Collections.Generic.List<Gameplay.ObjectsSearching.ISearchableObject> SearchableObjects;
            public string Value;

            public Parameter(ParameterInfo info)
            {
                Info = info;
                // Cached so AssignValues can read the generic argument without reflecting on every
                // call.
                GenericTypeArguments = Info.ParameterType.GenericTypeArguments;
            }
        }

        /// <summary>
        /// A reference box so the optimized method can return a bool through an object[] argument.
        /// </summary>
        public class WrappedBool
        {
            public bool Value;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class EventMethodInvokerType : Attribute
    {
        public readonly string ValueGetter;

        public EventMethodInvokerType(string valueGetter)
        {
            ValueGetter = valueGetter;
        }
    }
}
