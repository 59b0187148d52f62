// Stand-in for Unity's GameObject: holds components, activity, tag and layer, and drives activation of its behaviours.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        internal static readonly List<GameObject> All = new List<GameObject>();

        internal readonly List<Component> Components = new List<Component>();
        internal Transform TransformComponent;
        internal bool DontDestroy;
        private int _allIndex;

        private bool _activeSelf = true;
        private string _tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        internal GameObject(string name, bool withTransform)
        {
            this.name = name;
            _allIndex = All.Count;
            All.Add(this);
            if (withTransform)
            {
                TransformComponent = (Transform)Component.Create(typeof(Transform), this);
                Components.Add(TransformComponent);
                Transform.Roots.Add(TransformComponent);
            }
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = type.ToString() };
            go.AddComponent<MeshRenderer>();
            switch (type)
            {
                case PrimitiveType.Sphere:
                    go.AddComponent<SphereCollider>();
                    break;
                case PrimitiveType.Cube:
                    go.AddComponent<BoxCollider>();
                    break;
                // Capsule and Cylinder get a MeshCollider here, where Unity gives both a
                // CapsuleCollider, and the mesh is empty apart from its name.
                default:
                    go.AddComponent<MeshCollider>();
                    break;
            }
            return go;
        }

        public Transform transform => TransformComponent;
        public GameObject gameObject => this;
        /// <summary>
        /// Any int is kept in this stub, while Unity accepts only layers 0 to 31 and reports an
        /// error otherwise.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = TransformComponent; !ReferenceEquals(t, null); t = t.ParentRef)
                {
                    if (!t.Owner._activeSelf)
                    {
                        return false;
                    }
                }
                return _activeSelf;
            }
        }

        public string tag
        {
            get => _tag;
            // Any string is stored in this stub, and CompareTag and FindGameObjectsWithTag compare
            // it as plain text. Unity throws a UnityException for a tag that is not defined.
            set => _tag = value;
        }

        public bool CompareTag(string tag) => _tag == tag;

        public void SetActive(bool value)
        {
            if (_activeSelf == value || IsDestroyed)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            _activeSelf = value;
            if (wasActive != activeInHierarchy)
            {
                PropagateActivation(value);
            }
        }

        internal void SetActiveSilently(bool value)
        {
            _activeSelf = value;
        }

        internal void PropagateActivation(bool active, bool destroying = false)
        {
            foreach (Component c in Components.ToArray())
            {
                if (IsDestroyed || (!destroying && activeInHierarchy != active))
                {
                    return;
                }
                if (!c.IsDestroyed)
                {
                    if (active)
                    {
                        c.OnHierarchyActivated();
                    }
                    else
                    {
                        c.OnHierarchyDeactivated();
                    }
                }
            }
            foreach (Transform child in TransformComponent.Children.ToArray())
            {
                if (!child.IsDestroyed && child.gameObject._activeSelf && child.parent == TransformComponent)
                {
                    child.gameObject.PropagateActivation(active, destroying);
                }
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (IsDestroyed)
            {
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType.IsInstanceOfType(TransformComponent) || !TransformComponent.GetType().IsAssignableFrom(componentType))
                {
                    return null;
                }
                Transform replacement = (Transform)Component.Create(componentType, this);
                replacement.TakeOver(TransformComponent);
                Components[IndexOfRef(Components, TransformComponent)] = replacement;
                TransformComponent = replacement;
                return replacement;
            }
            foreach (RequireComponent required in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in new[] { required.m_Type0, required.m_Type1, required.m_Type2 })
                {
                    if (t != null && !t.IsAbstract && GetComponent(t) == null)
                    {
                        AddComponent(t);
                    }
                }
            }
            Component c = Component.Create(componentType, this);
            Components.Add(c);
            if (activeInHierarchy)
            {
                c.OnHierarchyActivated();
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in Components)
            {
                if (c is T t && !c.IsDestroyed)
                {
                    return t;
                }
            }
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in Components)
            {
                if (type.IsInstanceOfType(c) && !c.IsDestroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            GetComponents(result);
            return result.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (Component c in Components)
            {
                if (c is T t && !c.IsDestroyed)
                {
                    results.Add(t);
                }
            }
        }

        public Component[] GetComponents(Type type)
        {
            List<Component> result = new List<Component>();
            foreach (Component c in Components)
            {
                if (type.IsInstanceOfType(c) && !c.IsDestroyed)
                {
                    result.Add(c);
                }
            }
            return result.ToArray();
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            List<T> result = new List<T>();
            CollectInChildren(result, includeInactive, true);
            return result.Count > 0 ? result[0] : default;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> result = new List<T>();
            CollectInChildren(result, includeInactive, false);
            return result.ToArray();
        }

        private void CollectInChildren<T>(List<T> result, bool includeInactive, bool firstOnly)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            foreach (Component c in Components)
            {
                if (c is T t && !c.IsDestroyed)
                {
                    result.Add(t);
                    if (firstOnly)
                    {
                        return;
                    }
                }
            }
            foreach (Transform child in TransformComponent.Children)
            {
                child.gameObject.CollectInChildren(result, includeInactive, firstOnly);
                if (firstOnly && result.Count > 0)
                {
                    return;
                }
            }
        }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            T[] found = GetComponentsInParent<T>(includeInactive);
            return found.Length > 0 ? found[0] : default;
        }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            List<T> result = new List<T>();
            for (Transform t = TransformComponent; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in t.gameObject.Components)
                {
                    if (c is T found && !c.IsDestroyed)
                    {
                        result.Add(found);
                    }
                }
            }
            return result.ToArray();
        }

        public static GameObject Find(string name)
        {
            if (name.IndexOf('/') >= 0)
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string rootName = slash < 0 ? path : path.Substring(0, slash);
                foreach (Transform root in Transform.Roots)
                {
                    if (root.name != rootName || !root.gameObject.activeInHierarchy)
                    {
                        continue;
                    }
                    Transform found = slash < 0 ? root : root.Find(path.Substring(slash + 1));
                    if (found != null && found.gameObject.activeInHierarchy)
                    {
                        return found.gameObject;
                    }
                }
                return null;
            }
            foreach (GameObject go in All)
            {
                if (!go.IsDestroyed && go.name == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> result = new List<GameObject>();
            foreach (GameObject go in All)
            {
                if (!go.IsDestroyed && go._tag == tag && go.activeInHierarchy)
                {
                    result.Add(go);
                }
            }
            return result.ToArray();
        }

        internal override void DestroyNow()
        {
            if (IsDestroyed)
            {
                return;
            }
            if (activeInHierarchy)
            {
                PropagateActivation(false, true);
            }
            Transform parent = TransformComponent.parent;
            DestroyTree();
            if (parent != null && !parent.IsDestroyed)
            {
                RemoveRef(parent.Children, TransformComponent);
            }
        }

        private void DestroyTree()
        {
            // As in the engine, an object's OnDestroy runs before its children's, and finds them still there.
            foreach (Component c in Components.ToArray())
            {
                c.OnComponentDestroyed();
            }
            foreach (Transform child in TransformComponent.Children.ToArray())
            {
                // A child that another's OnDestroy destroyed meanwhile is gone already.
                if (!child.IsDestroyed)
                {
                    child.gameObject.DestroyTree();
                }
            }
            foreach (Component c in Components.ToArray())
            {
                c.IsDestroyed = true;
            }
            RemoveRef(Transform.Roots, TransformComponent);
            GameObject last = All[All.Count - 1];
            All[_allIndex] = last;
            last._allIndex = _allIndex;
            All.RemoveAt(All.Count - 1);
            IsDestroyed = true;
        }
    }
}
