/*
 * Serializes a behaviour tree choice as the full name of a BehaviourTree subtype, set through
 * SetType and resolved back with Type.GetType.
 */
using System;
using BehaviourTreeCore;
using UnityEngine;

namespace Gameplay.Units
{
    [Serializable]
    public class BehaviourTreeType
    {
        [SerializeField] public string typeName;

        public void SetType<T>() where T: BehaviourTree
        {
            typeName = typeof(T).FullName;
        }

        private Type GetBehaviourType()
        {
            return Type.GetType(typeName);
        }
    }
}
