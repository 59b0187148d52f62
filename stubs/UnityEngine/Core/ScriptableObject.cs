// Stand-in for Unity's ScriptableObject: a data object created in code, receiving Awake, OnEnable, OnDisable and OnDestroy.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class ScriptableObject : Object
    {
        internal static readonly List<ScriptableObject> All = new List<ScriptableObject>();

        public ScriptableObject()
        {
            All.Add(this);
        }

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            // An abstract type or a type not derived from ScriptableObject throws here, where
            // Unity logs an error and returns null.
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.Activate();
            return so;
        }

        internal void Activate()
        {
            LifecycleMethods.Call(LifecycleMethods.Find(GetType(), "Awake"), this);
            LifecycleMethods.Call(LifecycleMethods.Find(GetType(), "OnEnable"), this);
        }

        internal override void DestroyNow()
        {
            if (IsDestroyed)
            {
                return;
            }
            LifecycleMethods.Call(LifecycleMethods.Find(GetType(), "OnDisable"), this);
            LifecycleMethods.Call(LifecycleMethods.Find(GetType(), "OnDestroy"), this);
            RemoveRef(All, this);
            IsDestroyed = true;
        }
    }
}
