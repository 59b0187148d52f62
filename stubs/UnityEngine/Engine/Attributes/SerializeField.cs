// Stand-in for Unity's SerializeField: marks a private field as saved data (JsonUtility honours it).
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}
