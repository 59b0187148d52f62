using System;
using System.Collections.Generic;
using UnityEngine;

namespace MapOperator.Runtime.MapObjects
{
    /// <summary>
    /// Keeps the generated map objects under the "MapObjects" scene object, one child per object
    /// type named after it plus "s", and hands every object once to the registered modifiers.
    /// </summary>
    public class MapObjectsHolder
    {
        public const string RootName = "MapObjects";

        private readonly List<MapObject> _objects = new List<MapObject>();
        private readonly List<Action<MapObject>> _modifiers = new List<Action<MapObject>>();
        private int _applied;

        public IReadOnlyList<MapObject> Objects => _objects;

        public Transform GetParent<T>() => GetParent(typeof(T).Name + "s");

        public Transform GetParent(string name)
        {
            var root = GameObject.Find(RootName) ?? new GameObject(RootName);
            var child = root.transform.Find(name);
            if (child == null)
            {
                child = new GameObject(name).transform;
                child.SetParent(root.transform, false);
            }

            return child;
        }

        /// <summary>
        /// Adds the object; its game object is put under the folder of its type.
        /// </summary>
        public void Add(MapObject mapObject)
        {
            lock (_objects)
            {
                _objects.Add(mapObject);
            }

            if (mapObject.GameObject != null && mapObject.GameObject.transform.parent == null)
            {
                mapObject.GameObject.transform.SetParent(GetParent(mapObject.GetType().Name + "s"), true);
            }
        }

        public void AddModifier(Action<MapObject> modifier) => _modifiers.Add(modifier);

        /// <summary>
        /// Runs the modifiers on the objects added since the last call.
        /// </summary>
        public void ApplyModifiers()
        {
            for (; _applied < _objects.Count; _applied++)
            {
                foreach (var modifier in _modifiers)
                {
                    modifier(_objects[_applied]);
                }
            }
        }
    }
}
