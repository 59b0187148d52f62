/*
 * When destroyed, passes this GameObject to Addressables.Release to drop its handle.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Utilities.AddressableUtilities
{
    public class ReleaseOnDestroy : MonoBehaviour
    {
        private void OnDestroy()
        {
            Addressables.Release(gameObject);
        }
    }
}
