/*
 * Wraps the handler in a forwarder that exposes only the server handler interface. Provider's
 * check for a cache handler therefore fails, so the cache is neither read nor written, even when
 * the wrapped handler supports caching. Every member passes straight through to the wrapped
 * handler.
 */
using MapOperator.Runtime.Providers.Downloaders;
using MapOperator.Runtime.ResultHandlers.Interfaces;

namespace MapOperator.Runtime.Providers
{
    /// <summary>
    /// A provider that always downloads: the handler's cache is not read.
    /// </summary>
    public class FromServerProvider<T> : Provider<T>
    {
        public FromServerProvider(IServerResultHandler<T> handler, IRequestsDispatcher dispatcher) : base(new ServerOnly(handler), dispatcher)
        {
        }

        private class ServerOnly : IServerResultHandler<T>
        {
            private readonly IServerResultHandler<T> _handler;

            public ServerOnly(IServerResultHandler<T> handler)
            {
                _handler = handler;
            }

            /// <summary>
            /// Retry count, validation, request and response processing all stay exactly those of
            /// the wrapped handler.
            /// </summary>
            public int RepeatNum => _handler.RepeatNum;

            public System.Threading.Tasks.ValueTask<bool> ValidateResult(T result) => _handler.ValidateResult(result);

            public URLRequest GetURLRequest() => _handler.GetURLRequest();

            public System.Threading.Tasks.Task<T> ProcessURLResponse(URLResponse response, System.Threading.CancellationToken cancellationToken) => _handler.ProcessURLResponse(response, cancellationToken);
        }
    }
}
