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

        public ConstructorInfo Constructor;
        public readonly List<MemberInfo> Members = new List<MemberInfo>();
        public readonly List<MethodInfo> Methods = new List<MethodInfo>();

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

        private InjectTypeInfo(Type type)
        {
            var ctors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            Constructor = ctors.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute), true))
                ?? ctors.Where(c => c.IsPublic).OrderByDescending(c => c.GetParameters().Length).FirstOrDefault()
                ?? ctors.OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();

            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            foreach (var t in chain)
            {
                foreach (var f in t.GetFields(Flags))
                {
                    if (f.IsDefined(typeof(InjectAttribute), true))
                    {
                        Members.Add(f);
                    }
                }
                foreach (var p in t.GetProperties(Flags))
                {
                    if (p.IsDefined(typeof(InjectAttribute), true))
                    {
                        Members.Add(p);
                    }
                }
            }
            foreach (var t in chain)
            {
                foreach (var m in t.GetMethods(Flags))
                {
                    if (m.IsDefined(typeof(InjectAttribute), true) && m.GetBaseDefinition() == m)
                    {
                        Methods.Add(m);
                    }
                }
            }
        }
    }
}
