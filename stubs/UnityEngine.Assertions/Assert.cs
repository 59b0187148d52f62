// Stand-in for Unity's Assert: checks that throw AssertionException when they fail.
using System.Collections.Generic;

namespace UnityEngine.Assertions
{
    /// <summary>
    /// Unity's asserts are compiled out without UNITY_ASSERTIONS; these checks always run.
    /// </summary>
    public static class Assert
    {
        public static void IsTrue(bool condition, string message = null)
        {
            if (!condition)
            {
                throw new AssertionException("Value was False", message);
            }
        }

        public static void IsNotNull(object value, string message = null)
        {
            if (value == null || (value is Object o && o == null))
            {
                throw new AssertionException("Value was Null", message);
            }
        }

        public static void AreEqual<T>(T expected, T actual, string message = null)
        {
            if (!EqualityComparer<T>.Default.Equals(expected, actual))
            {
                throw new AssertionException("Values are not equal.\nExpected: " + expected + " == " + actual, message);
            }
        }
    }
}
