// Stand-in for TextMeshPro's TMP_FontAsset: a font asset handed to text components.
using UnityEngine;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject
    {
    }
}
