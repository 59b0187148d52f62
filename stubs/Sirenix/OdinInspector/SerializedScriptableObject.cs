// Stand-in for Odin's SerializedScriptableObject: a ScriptableObject whose extra serialization is editor-only here.
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public abstract class SerializedScriptableObject : ScriptableObject
    {
    }
}
