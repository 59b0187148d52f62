using UnityEngine.AddressableAssets;

namespace AddressableExtensions
{
    public static class AddressableExtension
    {
        /// <summary>
        /// True when an addressable asset of the type is known under the key (address or label).
        /// </summary>
        public static bool AddressableExists<T>(this string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return false;
            }

            var locations = Addressables.LoadResourceLocationsAsync(key, typeof(T)).WaitForCompletion();
            return locations != null && locations.Count > 0;
        }
    }
}
