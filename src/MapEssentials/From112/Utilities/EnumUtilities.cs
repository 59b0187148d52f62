/*
 * Picks a random value of an enum type, with every declared value equally likely. The random
 * source is either a Unity.Mathematics random state, advanced by reference, or UnityEngine's
 * global random.
 */
using System;
using Unity.Mathematics;
using UnityEngine;

namespace MapEssentials.From112.Utilities
{
    public static class EnumUtilities
    {
        public static T RandomEnum<T>(ref Unity.Mathematics.Random random) where T : Enum
        {
            var arr = Enum.GetValues(typeof(T));
            return (T)arr.GetValue(random.NextInt(arr.Length));
        }

        public static T RandomEnum<T>() where T : Enum
        {
            var arr = Enum.GetValues(typeof(T));
            // Integer Range excludes its upper bound, so the highest index picked is Length minus
            // one.
            return (T)arr.GetValue(UnityEngine.Random.Range(0, arr.Length));
        }
    }
}
