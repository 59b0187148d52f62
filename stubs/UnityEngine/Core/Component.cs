// Stand-in for Unity's Component: a part of a GameObject, forwarding lookups to its owner.
using System;

namespace UnityEngine
{
    public partial class Component : Object
    {
        private static GameObject _pendingOwner;

        internal GameObject Owner;

        public Component()
        {
            Owner = _pendingOwner;
            _pendingOwner = null;
        }

        internal static Component Create(Type type, GameObject owner)
        {
            GameObject previous = _pendingOwner;
            _pendingOwner = owner;
            try
            {
                Component c = (Component)Activator.CreateInstance(type, true);
                c.Owner = owner;
                return c;
            }
            finally
            {
                _pendingOwner = previous;
            }
        }

        public GameObject gameObject => Owner;
        public Transform transform => Owner?.TransformComponent;

        internal override string GetName() => Owner != null ? Owner.name : base.GetName();

        internal override void SetName(string value)
        {
            if (Owner != null)
            {
                Owner.name = value;
            }
            else
            {
                base.SetName(value);
            }
        }

        /// <summary>
        /// A tag that is not defined simply compares unequal here, where Unity reports an error for
        /// it.
        /// </summary>
        public bool CompareTag(string tag) => Owner.CompareTag(tag);

        public T GetComponent<T>() => Owner.GetComponent<T>();
        public Component GetComponent(Type type) => Owner.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => Owner.TryGetComponent(out component);
        public T[] GetComponents<T>() => Owner.GetComponents<T>();
        public Component[] GetComponents(Type type) => Owner.GetComponents(type);
        public T GetComponentInChildren<T>() => Owner.GetComponentInChildren<T>(false);
        public T[] GetComponentsInChildren<T>() => Owner.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Owner.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => Owner.GetComponentInParent<T>(false);

        internal virtual void OnHierarchyActivated()
        {
        }

        internal virtual void OnHierarchyDeactivated()
        {
        }

        internal virtual void OnComponentDestroyed()
        {
        }

        internal override void DestroyNow()
        {
            if (IsDestroyed)
            {
                return;
            }
            if (this is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            OnComponentDestroyed();
            if (Owner != null)
            {
                RemoveRef(Owner.Components, this);
            }
            IsDestroyed = true;
        }
    }
}
