/*
 * Gives server and cache results a single decoding path: a server response is reduced to its data
 * bytes and handed to ProcessBytes, which reads them as UTF-8 JSON into a T. Subclasses supply
 * only the request and the cache file name. A result passes validation when it is not null.
 */
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MapOperator.Runtime.Configs.Parameters;
using MapOperator.Runtime.Providers.Downloaders;
using MapOperator.Runtime.ResultHandlers.Interfaces;
using Newtonsoft.Json;

namespace MapOperator.Runtime.ResultHandlers
{
    /// <summary>
    /// Reads a JSON body, from the server or the cache, into a T.
    /// </summary>
    public abstract class JsonResultHandler<T> : IServerResultHandler<T>, ICacheResultHandler<T> where T : class
    {
        public CacheParameters CacheParameters { get; }
        public int RepeatNum { get; }

        protected JsonResultHandler(CacheParameters cacheParameters, int repeatNum)
        {
            CacheParameters = cacheParameters;
            RepeatNum = repeatNum;
        }

        public abstract URLRequest GetURLRequest();

        public abstract string GetFileName();

        public Task<T> ProcessURLResponse(URLResponse response, CancellationToken cancellationToken) => ProcessBytes(response.Data, cancellationToken);

        public Task<T> ProcessBytes(byte[] bytes, CancellationToken cancellationToken)
        {
            // A cancelled token throws before any decoding starts; after that, deserialization
            // runs synchronously and its result is wrapped in a completed task.
            cancellationToken.ThrowIfCancellationRequested();
            return Task.FromResult(JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(bytes)));
        }

        public virtual ValueTask<bool> ValidateResult(T result) => new ValueTask<bool>(result != null);
    }
}
