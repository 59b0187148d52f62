/*
 * Turns strings into typed values. Enums go through Enum.Parse. Serializable types that are not
 * strings, primitives or enums are first tried as JSON with Unity's JsonUtility. Everything else
 * falls back to Convert.ChangeType. The generic overload skips the JSON attempt and uses the
 * current culture, while the Type overload parses with the invariant culture.
 */
using System;
using System.Globalization;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Utilities.Extensions
{
    public static class ObjectsExtensions
    {
        /// <summary>
        /// Converts a string to select type
        /// </summary>
        public static T Convert<T>(this string value)
        {
            if (typeof(T).IsEnum)
            {
                return (T)Enum.Parse(typeof(T), value);
            }

            return (T)System.Convert.ChangeType(value, typeof(T));
        }

        public static object Convert(this string value, Type type)
        {
            // A JSON parse error or a null result is only logged or ignored, and execution falls
            // through to the enum check and ChangeType.
            if (type != StringType && type.IsSerializable && !type.IsPrimitive && !type.IsEnum)
            {
                try
                {
                    object fromJson = JsonUtility.FromJson(value, type);

                    if (fromJson != null)
                    {
                        return fromJson;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }

            if (type.IsEnum)
            {
                return Enum.Parse(type, value);
            }

            // Invariant culture makes "1.5" parse the same on every machine locale.
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        #region Private Data

        private static readonly Type StringType = typeof(string);

        #endregion
    }
}
