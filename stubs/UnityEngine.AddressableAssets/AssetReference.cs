// Stand-in for Unity's AssetReference: names an Addressables asset by its GUID.
using System;

namespace UnityEngine.AddressableAssets
{
    [Serializable]
    public class AssetReference
    {
        [SerializeField]
        private string m_AssetGUID = string.Empty;

        public AssetReference()
        {
        }

        public AssetReference(string guid)
        {
            m_AssetGUID = guid ?? string.Empty;
        }

        public string AssetGUID => m_AssetGUID;
        public virtual object RuntimeKey => m_AssetGUID;

        public bool RuntimeKeyIsValid() => !string.IsNullOrEmpty(m_AssetGUID);

        public override string ToString() => "[" + m_AssetGUID + "]";
    }
}
