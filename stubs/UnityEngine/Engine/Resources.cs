// Stand-in for Unity's Resources: no assets ship, so loads find only what the host registered.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();

        /// <summary>Stand-in only: makes an asset loadable at a Resources path (no extension, '/' separated), named as its file is.</summary>
        public static void Register(string path, Object asset)
        {
            _assets[Normalize(path)] = asset;
            if (asset != null)
            {
                asset.name = Normalize(path).Split('/').Last();
            }
        }

        public static T Load<T>(string path) where T : Object
        {
            return _assets.TryGetValue(Normalize(path), out Object asset) ? asset as T : null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string folder = Normalize(path);
            string prefix = folder.Length == 0 ? string.Empty : folder + "/";
            return _assets.Where(p => p.Key == folder || p.Key.StartsWith(prefix, StringComparison.Ordinal))
                .Select(p => p.Value as T).Where(a => a != null).ToArray();
        }

        /// <summary>Every live object of the type, scene objects and assets alike.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return Object.FindObjectsOfType<T>(true).Concat(_assets.Values.OfType<T>()).Where(o => o != null).Distinct().ToArray();
        }

        private static string Normalize(string path) => (path ?? string.Empty).Replace('\\', '/').Trim('/');
    }
}
