/*
 * Extends a result handler with the request to send and the step that turns the server response
 * into a T.
 */
using System.Threading;
using System.Threading.Tasks;
using MapOperator.Runtime.Providers.Downloaders;

namespace MapOperator.Runtime.ResultHandlers.Interfaces
{
    public interface IServerResultHandler<T> : IResultHandler<T>
    {
        URLRequest GetURLRequest();

        Task<T> ProcessURLResponse(URLResponse response, CancellationToken cancellationToken);
    }
}
