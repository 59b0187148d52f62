/*
 * Writes objects to JSON files and reads them back with Newtonsoft.Json, using one of two settings
 * profiles. The default profile records type names so that polymorphic members round-trip. The
 * NonTypeHandling profile writes no type names and builds ScriptableObjects through Unity's
 * factory. Paths containing a Resources folder are handled specially only on the NonTypeHandling
 * routes: on save they are rooted at Application.dataPath, and on load they go through
 * Resources.Load. SaveJson and LoadJson use the given path as-is.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;

namespace Utilities
{
    public static class JsonSerializer
    {
        public const string DefaultExtension = ".json";

        /// <summary>
        /// The separator is platform-specific, so on Windows a path must contain "Resources\" to
        /// match.
        /// </summary>
        public static readonly string ResourceDirectoryName = $"Resources{Path.DirectorySeparatorChar}";

        public static void SaveJson(string pathWithoutExtension, object obj, string extension = DefaultExtension)
        {
            // This goes straight to the writer with the default settings, without checking for a
            // Resources path.
            SaveJson(pathWithoutExtension + extension, obj, DefaultSettings, false);
        }

        public static void SaveJsonNonTypeHandling(string pathWithoutExtension, object obj, string extension = DefaultExtension)
        {
            SaveJson(pathWithoutExtension, obj, extension, NonTypeNameHandling);
        }

        /// <summary>
        /// The extension is appended before the Resources check, so the written path is the final
        /// file name.
        /// </summary>
        private static void SaveJson(string pathWithoutExtension, object obj, string extension, JsonSerializerSettings settings)
        {
            var pathWithExtension = pathWithoutExtension + extension;

            if (IsResourcesPath(pathWithExtension))
            {
                pathWithExtension = Path.Combine(Application.dataPath, pathWithExtension);
            }

            // This call resolves to the writer overload below.
            SaveJson(pathWithExtension, obj, settings);
        }

        /// <summary>
        /// ScriptableObject-derived types cannot be built with a constructor, so the converter
        /// creates them through ScriptableObject.CreateInstance during reads.
        /// </summary>
        private static readonly JsonSerializerSettings NonTypeNameHandling = new()
        {
            TypeNameHandling = TypeNameHandling.None,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            Converters = new List<JsonConverter>
            {
                new ScriptableObjectCreator()
            }
        };

        /// <summary>
        /// Auto writes a $type entry only when an object's runtime type differs from its declared
        /// type. In both profiles, a reference cycle is skipped instead of throwing.
        /// </summary>
        private static readonly JsonSerializerSettings DefaultSettings = new()
        {
            TypeNameHandling = TypeNameHandling.Auto,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        };

        class ScriptableObjectCreator : CustomCreationConverter<ScriptableObject>
        {
            public override ScriptableObject Create (System.Type objectType)
            {
                return ScriptableObject.CreateInstance(objectType);
            }
        }

        private static void SaveJson(string pathWithExtension, object obj, JsonSerializerSettings settings, bool refreshAssetDatabase = true)
        {
            // StreamWriter creates or overwrites the file, and throws if the target directory does
            // not exist.
            using var streamWriter = new StreamWriter(pathWithExtension);

            var jsonString = JsonConvert.SerializeObject(obj, Formatting.Indented, settings);
            streamWriter.Write(jsonString);
        }

        public static T LoadJsonNonTypeHandling<T>(string pathWithoutExtension, string extension = DefaultExtension)
        {
            return LoadJson<T>(pathWithoutExtension, extension, NonTypeNameHandling);
        }
        
        /// <summary>
        /// This reads straight from disk, with no Resources lookup.
        /// </summary>
        public static T LoadJson<T>(string pathWithoutExtension, string extension = DefaultExtension)
        {
            return DeserializeJsonObject<T>(pathWithoutExtension, extension, DefaultSettings);
        }

        private static T DeserializeJsonObject<T>(string pathWithoutExtension, string extension, JsonSerializerSettings jsonSerializerSettings)
        {
            // The file is read whole before parsing; a missing file throws.
            using var sr = new StreamReader(pathWithoutExtension + extension);
            return JsonConvert.DeserializeObject<T>(sr.ReadToEnd(), jsonSerializerSettings);
        }

        private static T LoadJson<T>(string pathWithoutExtension, string extension, JsonSerializerSettings jsonSerializerSettings)
        {
            if (IsResourcesPath(pathWithoutExtension))
            {
                // Resources.Load expects a path relative to the Resources folder, with no
                // extension. For example, "Resources/Units/tank" becomes "Units/tank", and the
                // extension argument is ignored on this branch.
                var resourcePath = pathWithoutExtension.Replace(ResourceDirectoryName, string.Empty);
                var data = Resources.Load<TextAsset>(resourcePath);

                // Unity's bool conversion is false for a null or destroyed asset, so a missing
                // resource raises this exception, which names the path.
                if (!data)
                {
                    throw new System.NullReferenceException("Failed loading json: " + resourcePath);
                }

                return JsonConvert.DeserializeObject<T>(data.text, jsonSerializerSettings);
            }
            else
            {
                return DeserializeJsonObject<T>(pathWithoutExtension, extension, jsonSerializerSettings);
            }
        }

        private static bool IsResourcesPath(string pathWithoutExtension)
        {
            return pathWithoutExtension.Contains(ResourceDirectoryName);
        }
    }
}
