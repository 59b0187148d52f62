using System.Collections.Generic;
using MapOperator.Runtime.Providers.Downloaders;

namespace MapOperator.Runtime.Providers
{
    /// <summary>
    /// Something that sends requests to the map servers through dispatchers.
    /// </summary>
    public interface IServerUser
    {
        IEnumerable<IRequestsDispatcher> GetDispatchers();
    }
}
