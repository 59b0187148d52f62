// Stand-in for Zenject's ZenjectException: thrown when a binding cannot be resolved or used.
using System;

namespace Zenject
{
    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message)
        {
        }
    }
}
