// Stand-in for ModestTree's Assert: throws when a checked condition does not hold.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ModestTree
{
    public static class Assert
    {
        public static void IsNotNull(object value)
        {
            // Unity objects that were destroyed compare equal to null through their own operator.
            if (value == null || (value is UnityEngine.Object unityObject && unityObject == null))
            {
                throw new Exception("Assert hit! Found null pointer when value was expected");
            }
        }

        public static void IsNotEmpty<T>(IEnumerable<T> sequence, string message)
        {
            if (!sequence.Any())
            {
                throw new Exception("Assert hit! Expected a non-empty sequence. " + message);
            }
        }

        public static void IsEqual(object left, object right)
        {
            if (!Equals(left, right))
            {
                throw new Exception($"Assert hit! Expected '{right}' but found '{left}'");
            }
        }
    }
}
