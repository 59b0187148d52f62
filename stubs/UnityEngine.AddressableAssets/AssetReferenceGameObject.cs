// Stand-in for Unity's AssetReferenceGameObject: an AssetReference to a prefab.
using System;

namespace UnityEngine.AddressableAssets
{
    [Serializable]
    public class AssetReferenceGameObject : AssetReferenceT<GameObject>
    {
    }
}
