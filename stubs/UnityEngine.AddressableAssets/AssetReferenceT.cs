// Stand-in for Unity's AssetReferenceT<T>: an AssetReference to an asset of one type.
using System;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    [Serializable]
    public class AssetReferenceT<TObject> : AssetReference where TObject : Object
    {
        public AsyncOperationHandle<TObject> LoadAssetAsync() => Addressables.LoadAssetAsync<TObject>(this);
    }
}
