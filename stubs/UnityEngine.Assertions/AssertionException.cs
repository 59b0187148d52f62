// Stand-in for Unity's AssertionException: thrown when an Assert check fails.
using System;

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception
    {
        public AssertionException(string message, string userMessage)
            : base(string.IsNullOrEmpty(userMessage) ? message : userMessage + "\n" + message)
        {
        }
    }
}
