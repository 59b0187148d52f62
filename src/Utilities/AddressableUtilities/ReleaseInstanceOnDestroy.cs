/*
 * Releases this GameObject through Addressables.ReleaseInstance when it is destroyed.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Utilities.AddressableUtilities
{
    public class ReleaseInstanceOnDestroy : MonoBehaviour
    {
        private void OnDestroy()
        {
            Addressables.ReleaseInstance(gameObject);
        }
    }
}
