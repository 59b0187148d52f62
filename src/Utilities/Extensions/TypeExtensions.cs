/*
 * Reflection helpers for the event-method system: finding concrete subclasses of a type,
 * enumerating methods tagged with an attribute, looking up the method whose EventMethod attribute
 * carries a given Id, and converting ParameterInfo arrays into EventMethod.Parameter arrays.
 * GetEventMethod is built on GetMethodsWithAttribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using EventsSystem.EventMethods.Attributes;
using JetBrains.Annotations;

// ReSharper disable once CheckNamespace
namespace Utilities.Extensions
{
    public static class TypeExtensions
    {
        public static IEnumerable<Type> GetInheritedClasses(this Type type)
        {
            // Only the assembly that defines type is scanned. IsSubclassOf excludes type itself
            // and does not match implemented interfaces.
            return Assembly.GetAssembly(type)
                .GetTypes()
                .Where(t => t.IsClass && !t.IsAbstract && t.IsSubclassOf(type));
        }

        public static IEnumerable<MethodInfo> GetMethodsWithAttribute<T>(this Type type) where T : Attribute
        {
            // GetMethods returns public methods only, inherited ones included. Attributes are read
            // without inheritance, and a method that carries the attribute twice is yielded twice.
            foreach (var methodInfo in type.GetMethods())
            {
                foreach (var attributeData in methodInfo.GetCustomAttributes(false))
                {
                    if (attributeData is T)
                    {
                        yield return methodInfo;
                    }
                }
            }
        }

        [CanBeNull]
        public static MethodInfo GetEventMethod(this Type type, string eventMethodId)
        {
            if (string.IsNullOrEmpty(eventMethodId))
            {
                return null;
            }

            foreach (var methodInfo in type.GetMethodsWithAttribute<EventMethod>())
            {
                // The first method whose Id matches is returned; an empty or null id returns null
                // before any reflection happens.
                if (methodInfo.GetCustomAttribute<EventMethod>().Id == eventMethodId)
                {
                    return methodInfo;
                }
            }

            return null;
        }

        public static EventMethod.Parameter[] ToParameters(this ParameterInfo[] parameterInfos)
        {
            var parameters = new EventMethod.Parameter[parameterInfos.Length];
            for (int i = 0; i < parameterInfos.Length; i++)
            {
                // The output array has the same length and order as the input.
                parameters[i] = new EventMethod.Parameter(parameterInfos[i]);
            }

            return parameters;
        }
    }
}
