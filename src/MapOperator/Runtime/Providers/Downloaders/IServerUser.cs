using System.Collections.Generic;

namespace MapOperator.Runtime.Providers.Downloaders
{
    /// <summary>
    /// Something that sends requests to the map servers through dispatchers.
    /// </summary>
    public interface IServerUser
    {
        IEnumerable<IRequestsDispatcher> GetDispatchers();
    }
}
