// Stand-in for Unity's AssetReference: names an Addressables asset by its GUID.
using System;

namespace UnityEngine.AddressableAssets
{
    [Serializable]
    public class AssetReference
    {
        [SerializeField]
        private string m_AssetGUID = string.Empty;

        public virtual object RuntimeKey => m_AssetGUID;

        public bool RuntimeKeyIsValid() => !string.IsNullOrEmpty(m_AssetGUID);

        public override string ToString() => "[" + m_AssetGUID + "]";
    }
}
