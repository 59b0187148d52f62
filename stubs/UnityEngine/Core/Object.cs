// Stand-in for Unity's Object: identity, Unity's null for destroyed objects, Instantiate, Destroy and Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Object
    {
        private static int _nextInstanceId;

        private int _instanceId;
        private string _name = string.Empty;

        public Object()
        {
            _instanceId = NewInstanceId();
        }

        internal bool IsDestroyed { get; set; }

        public string name
        {
            get => GetName();
            set => SetName(value);
        }

        internal virtual string GetName() => _name;

        internal virtual void SetName(string value)
        {
            _name = value;
        }

        public int GetInstanceID() => _instanceId;

        private static int NewInstanceId()
        {
            _nextInstanceId -= 2;
            return _nextInstanceId;
        }

        internal Object CloneMembers()
        {
            Object copy = (Object)MemberwiseClone();
            copy._instanceId = NewInstanceId();
            copy.IsDestroyed = false;
            return copy;
        }

        internal static int IndexOfRef<T>(List<T> list, T item) where T : Object
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (ReferenceEquals(list[i], item))
                {
                    return i;
                }
            }
            return -1;
        }

        internal static void RemoveRef<T>(List<T> list, T item) where T : Object
        {
            int i = IndexOfRef(list, item);
            if (i >= 0)
            {
                list.RemoveAt(i);
            }
        }

        private static bool IsAlive(Object o) => !ReferenceEquals(o, null) && !o.IsDestroyed;

        public static bool operator ==(Object x, Object y)
        {
            // A destroyed object equals null; two objects are equal only when they are the same one, destroyed or not.
            if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
            {
                return !IsAlive(x) && !IsAlive(y);
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object exists) => IsAlive(exists);

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object))
            {
                return false;
            }
            return this == (Object)other;
        }

        public override int GetHashCode() => _instanceId;

        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (IsAlive(obj))
            {
                PlayerLoopRunner.ScheduleDestroy(obj, t);
            }
        }

        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsAlive(obj))
            {
                obj.DestroyNow();
            }
        }

        internal virtual void DestroyNow()
        {
            IsDestroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (IsAlive(go))
            {
                go.transform.root.gameObject.DontDestroy = true;
            }
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent, false);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Instantiate((Object)original, parent, worldPositionStays);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation, parent);
        }

        public static Object Instantiate(Object original)
        {
            return ObjectCloner.Clone(original, null, true, null, null);
        }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return ObjectCloner.Clone(original, parent, instantiateInWorldSpace, null, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return ObjectCloner.Clone(original, null, true, position, rotation);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return ObjectCloner.Clone(original, parent, true, position, rotation);
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T), false);

        public static Object FindObjectOfType(Type type) => FindObjectOfType(type, false);

        public static Object FindObjectOfType(Type type, bool includeInactive)
        {
            List<Object> found = FindAll(type, includeInactive, true);
            return found.Count > 0 ? found[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            List<Object> found = FindAll(typeof(T), includeInactive, false);
            T[] result = new T[found.Count];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = (T)found[i];
            }
            return result;
        }

        private static List<Object> FindAll(Type type, bool includeInactive, bool firstOnly)
        {
            List<Object> result = new List<Object>();
            foreach (GameObject go in GameObject.All)
            {
                if (go.IsDestroyed || (!includeInactive && !go.activeInHierarchy))
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    result.Add(go);
                }
                foreach (Component c in go.Components)
                {
                    if (type.IsInstanceOfType(c))
                    {
                        result.Add(c);
                        if (firstOnly)
                        {
                            return result;
                        }
                    }
                }
                if (firstOnly && result.Count > 0)
                {
                    return result;
                }
            }
            foreach (ScriptableObject so in ScriptableObject.All)
            {
                if (!so.IsDestroyed && type.IsInstanceOfType(so))
                {
                    result.Add(so);
                }
            }
            return result;
        }
    }
}
