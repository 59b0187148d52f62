// Lets a container hand a PlaceholderFactory the function that makes its objects.
using System;

namespace Zenject
{
    internal interface IPlaceholderFactory
    {
        Func<object[], object> Creator { set; }
    }
}
