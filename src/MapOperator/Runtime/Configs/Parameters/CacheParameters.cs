/*
 * Builds a list of absolute cache folders, either from one folder or from a CacheConfig, and turns
 * a key into a file name and a candidate path in each folder. Callers can create the folders with
 * ValidateDirectories and search EnumerateFilePaths in list order.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace MapOperator.Runtime.Configs.Parameters
{
    /// <summary>
    /// Cache folders and file naming for one kind of cached data. Relative folders are placed
    /// under the persistent data path.
    /// </summary>
    public class CacheParameters
    {
        private readonly List<string> _directories = new List<string>();

        public string Prefix { get; }
        public string Extension { get; }

        public CacheParameters(string directory, string prefix, string extension)
        {
            // A null or empty folder leaves the list empty, so EnumerateFilePaths then yields
            // nothing.
            if (!string.IsNullOrEmpty(directory))
            {
                _directories.Add(Resolve(directory));
            }

            Prefix = prefix ?? string.Empty;
            Extension = extension ?? string.Empty;
        }

        /// <summary>
        /// Folders of the config, each with the optional sub folder appended.
        /// </summary>
        public CacheParameters(CacheConfig config, string subDirectory = null)
        {
            // Prefix and extension are set even without a config or when it is disabled, so
            // GetFileName still works while no folder is listed.
            Prefix = config != null ? config.Prefix : string.Empty;
            Extension = config != null ? config.Extension : "json";
            // A missing or disabled config gives no folders, which turns the cache off for its
            // users.
            if (config == null || !config.Enabled)
            {
                return;
            }

            foreach (var directory in config.Directories)
            {
                string path = Resolve(directory);
                _directories.Add(string.IsNullOrEmpty(subDirectory) ? path : Path.Combine(path, subDirectory));
            }
        }

        public IEnumerable<string> EnumerateDirectories() => _directories;

        public string GetFileName(string key)
        {
            string name = Prefix + key;
            // Example: prefix "t_", key "15_3_7" and extension "json" give t_15_3_7.json; an empty
            // extension adds no dot.
            return string.IsNullOrEmpty(Extension) ? name : name + "." + Extension;
        }

        public IEnumerable<string> EnumerateFilePaths(string key)
        {
            foreach (var directory in _directories)
            {
                yield return Path.Combine(directory, GetFileName(key));
            }
        }

        public void ValidateDirectories()
        {
            foreach (var directory in _directories)
            {
                // CreateDirectory also makes missing parent folders and does nothing for a folder
                // that already exists.
                Directory.CreateDirectory(directory);
            }
        }

        private static string Resolve(string directory)
        {
            // Rooted paths are kept as they are; relative ones are joined to Unity's persistent
            // data path.
            return Path.IsPathRooted(directory) ? directory : Path.Combine(Application.persistentDataPath, directory);
        }
    }
}
