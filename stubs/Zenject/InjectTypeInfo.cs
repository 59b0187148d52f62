// Reflection cache for injection: the constructor to call and the [Inject] members of a type, base classes first.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Zenject
{
    internal class InjectTypeInfo
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<Type, InjectTypeInfo> Cache = new Dictionary<Type, InjectTypeInfo>();

        public readonly InjectMethod Constructor;
        public readonly List<(MemberInfo Member, Type Type, InjectAttribute Attribute)> Members = new List<(MemberInfo, Type, InjectAttribute)>();
        public readonly List<InjectMethod> Methods = new List<InjectMethod>();

        private InjectTypeInfo(Type type)
        {
            var ctors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var ctor = ctors.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute), true))
                ?? ctors.Where(c => c.IsPublic).OrderByDescending(c => c.GetParameters().Length).FirstOrDefault()
                ?? ctors.OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
            Constructor = ctor != null ? new InjectMethod(ctor) : null;

            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            foreach (var t in chain)
            {
                foreach (var f in t.GetFields(Flags))
                {
                    var attr = f.GetCustomAttribute<InjectAttribute>(true);
                    if (attr != null)
                    {
                        Members.Add((f, f.FieldType, attr));
                    }
                }
                foreach (var p in t.GetProperties(Flags))
                {
                    var attr = p.GetCustomAttribute<InjectAttribute>(true);
                    if (attr != null)
                    {
                        // A get-only property is set through its backing field, as Zenject does.
                        MemberInfo member = p.CanWrite ? p : (MemberInfo)t.GetField("<" + p.Name + ">k__BackingField", Flags) ?? p;
                        Members.Add((member, p.PropertyType, attr));
                    }
                }
            }
            foreach (var t in chain)
            {
                foreach (var m in t.GetMethods(Flags))
                {
                    if (m.IsDefined(typeof(InjectAttribute), true) && m.GetBaseDefinition() == m)
                    {
                        Methods.Add(new InjectMethod(m));
                    }
                }
            }
        }

        public static InjectTypeInfo Get(Type type)
        {
            lock (Cache)
            {
                if (!Cache.TryGetValue(type, out var info))
                {
                    info = new InjectTypeInfo(type);
                    Cache[type] = info;
                }
                return info;
            }
        }
    }

    internal class InjectMethod
    {
        public readonly MethodBase Method;
        public readonly ParameterInfo[] Parameters;
        public readonly InjectAttribute[] Attributes;

        public InjectMethod(MethodBase method)
        {
            Method = method;
            Parameters = method.GetParameters();
            Attributes = Parameters.Select(p => p.GetCustomAttribute<InjectAttribute>()).ToArray();
        }
    }
}
