// Part of the MonoBehaviour stand-in: finds the message methods (Awake, Update, ...) of a behaviour type, cached per type.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal sealed class LifecycleMethods
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly Dictionary<Type, LifecycleMethods> _cache = new Dictionary<Type, LifecycleMethods>();

        public MethodInfo Awake;
        public MethodInfo OnEnable;
        public MethodInfo Start;
        public MethodInfo Update;
        public MethodInfo LateUpdate;
        public MethodInfo FixedUpdate;
        public MethodInfo OnDisable;
        public MethodInfo OnDestroy;
        public MethodInfo OnApplicationQuit;
        public MethodInfo OnTriggerEnter;
        public MethodInfo OnTriggerExit;

        public static LifecycleMethods For(Type type)
        {
            if (!_cache.TryGetValue(type, out LifecycleMethods methods))
            {
                // Only these messages are looked up, so a behaviour's OnCollisionEnter,
                // OnTriggerStay, OnGUI and other messages are never called, unlike in Unity.
                methods = new LifecycleMethods
                {
                    Awake = Find(type, "Awake"),
                    OnEnable = Find(type, "OnEnable"),
                    Start = Find(type, "Start"),
                    Update = Find(type, "Update"),
                    LateUpdate = Find(type, "LateUpdate"),
                    FixedUpdate = Find(type, "FixedUpdate"),
                    OnDisable = Find(type, "OnDisable"),
                    OnDestroy = Find(type, "OnDestroy"),
                    OnApplicationQuit = Find(type, "OnApplicationQuit"),
                    OnTriggerEnter = Find(type, "OnTriggerEnter", typeof(Collider)),
                    OnTriggerExit = Find(type, "OnTriggerExit", typeof(Collider)),
                };
                _cache[type] = methods;
            }
            return methods;
        }

        public static MethodInfo Find(Type type, string name, params Type[] parameters)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, Flags, null, parameters, null);
                if (m != null)
                {
                    return m;
                }
            }
            return null;
        }

        public static object Call(MethodInfo method, object target, params object[] arguments)
        {
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(target, arguments);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return null;
        }
    }
}
