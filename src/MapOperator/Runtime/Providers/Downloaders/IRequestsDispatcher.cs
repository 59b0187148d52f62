/*
 * Sends one URL request and returns its response asynchronously, cancellable through the token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace MapOperator.Runtime.Providers.Downloaders
{
    public interface IRequestsDispatcher
    {
        Task<URLResponse> SendAsync(URLRequest request, CancellationToken token);
    }
}
