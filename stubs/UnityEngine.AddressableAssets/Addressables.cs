// Stand-in for Unity's Addressables: no asset bundles exist, so a load fails unless the host registered an asset for its key.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace UnityEngine.AddressableAssets
{
    /// <summary>
    /// Loads read only the assets added with RegisterAsset, and never a content catalog as Unity's
    /// do, matching by key or by an AssetReference's RuntimeKey; a location from
    /// LoadResourceLocationsAsync leads straight back to its one asset.
    /// </summary>
    public static class Addressables
    {
        private static readonly Dictionary<object, List<object>> _assets = new Dictionary<object, List<object>>();
        private static readonly HashSet<GameObject> _instances = new HashSet<GameObject>();

        /// <summary>Stand-in only: makes an asset loadable under a key (an address, label or AssetReference); a key may hold several.</summary>
        public static void RegisterAsset(object key, object asset)
        {
            object k = KeyOf(key);
            if (!_assets.TryGetValue(k, out List<object> list))
            {
                list = new List<object>();
                _assets[k] = list;
            }

            list.Add(asset);
        }

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            List<TObject> found = Find<TObject>(key);
            return found.Count > 0
                ? new AsyncOperationHandle<TObject>(found[0], AsyncOperationStatus.Succeeded)
                : new AsyncOperationHandle<TObject>(default, AsyncOperationStatus.Failed);
        }

        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(object key, Action<TObject> callback)
        {
            List<TObject> found = Find<TObject>(key);
            if (found.Count == 0)
            {
                return new AsyncOperationHandle<IList<TObject>>(null, AsyncOperationStatus.Failed);
            }

            foreach (TObject asset in found)
            {
                callback?.Invoke(asset);
            }

            return new AsyncOperationHandle<IList<TObject>>(found, AsyncOperationStatus.Succeeded);
        }

        /// <summary>One location per registered asset of the type under the key; an unknown key gives an empty list.</summary>
        public static AsyncOperationHandle<IList<IResourceLocation>> LoadResourceLocationsAsync(object key, Type type = null)
        {
            IList<IResourceLocation> locations = Find<object>(key)
                .Where(a => type == null || type.IsInstanceOfType(a))
                .Select(a => (IResourceLocation)new Location(a is Object o && !string.IsNullOrEmpty(o.name) ? o.name : KeyOf(key).ToString(), a))
                .ToList();
            return new AsyncOperationHandle<IList<IResourceLocation>>(locations, AsyncOperationStatus.Succeeded);
        }

        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Vector3 position, Quaternion rotation, Transform parent = null)
        {
            List<GameObject> found = Find<GameObject>(key);
            if (found.Count == 0)
            {
                return new AsyncOperationHandle<GameObject>(null, AsyncOperationStatus.Failed);
            }

            GameObject instance = parent == null ? Object.Instantiate(found[0], position, rotation) : Object.Instantiate(found[0], position, rotation, parent);
            _instances.Add(instance);
            return new AsyncOperationHandle<GameObject>(instance, AsyncOperationStatus.Succeeded);
        }

        /// <summary>
        /// Both Release overloads do nothing here, whereas Unity's lower the asset's reference
        /// count and unload it when the count reaches zero.
        /// </summary>
        public static void Release<TObject>(TObject obj)
        {
        }

        public static void Release<TObject>(AsyncOperationHandle<TObject> handle)
        {
        }

        /// <summary>Destroys an instance made by InstantiateAsync; false for other objects.</summary>
        public static bool ReleaseInstance(GameObject instance)
        {
            if (instance == null || !_instances.Remove(instance))
            {
                return false;
            }

            Object.Destroy(instance);
            return true;
        }

        private static object KeyOf(object key) => key is AssetReference reference ? reference.RuntimeKey : key ?? string.Empty;

        private static List<TObject> Find<TObject>(object key)
        {
            if (key is Location location)
            {
                return location.Asset is TObject asset ? new List<TObject> { asset } : new List<TObject>();
            }

            return _assets.TryGetValue(KeyOf(key), out List<object> list) ? list.OfType<TObject>().ToList() : new List<TObject>();
        }

        private sealed class Location : IResourceLocation
        {
            public Location(string primaryKey, object asset)
            {
                PrimaryKey = primaryKey;
                Asset = asset;
            }

            public string PrimaryKey { get; }
            public object Asset { get; }
        }
    }
}
