// Stand-in for Unity's AssetReferenceSprite: an AssetReference to a sprite.
using System;

namespace UnityEngine.AddressableAssets
{
    [Serializable]
    public class AssetReferenceSprite : AssetReferenceT<Sprite>
    {
    }
}
