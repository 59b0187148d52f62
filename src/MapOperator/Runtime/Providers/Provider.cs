/*
 * GetResultAsync tries GetFromCacheAsync first and falls back to GetFromServerAsync only when that
 * returns null. Any exception other than cancellation becomes a failed Result, and
 * OnResultProvided is raised with the data before returning. The cache side needs an
 * ICacheResultHandler with parameters and a file name; the server side needs an
 * IServerResultHandler and a dispatcher. After a valid download, the raw response bytes are
 * written under the same file name the cache read looks for.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using MapOperator.Runtime.Providers.Downloaders;
using MapOperator.Runtime.ResultHandlers.Interfaces;

namespace MapOperator.Runtime.Providers
{
    /// <summary>
    /// Gets one result: first from the cache files when the handler has a cache, then from the
    /// servers, trying again RepeatNum times; downloaded bytes are written to the cache.
    /// </summary>
    public class Provider<T>
    {
        private readonly IResultHandler<T> _handler;
        private readonly IRequestsDispatcher _dispatcher;

        /// <summary>
        /// Raised for every result that isn't cancelled, failed ones included; their Data is then
        /// default(T).
        /// </summary>
        public event Action<T> OnResultProvided;

        public Provider(IResultHandler<T> handler, IRequestsDispatcher dispatcher)
        {
            _handler = handler;
            _dispatcher = dispatcher;
        }

        public async Task<IResult<T>> GetResultAsync(CancellationToken token)
        {
            IResult<T> result;
            try
            {
                result = await GetFromCacheAsync(token) ?? await GetFromServerAsync(token);
            }
            catch (OperationCanceledException)
            {
                // Cancellation reaches the caller instead of becoming a failed result, and
                // OnResultProvided is then not raised.
                throw;
            }
            catch (Exception e)
            {
                result = new Result<T>(e);
            }

            OnResultProvided?.Invoke(result.Data);
            return result;
        }

        private async Task<IResult<T>> GetFromCacheAsync(CancellationToken token)
        {
            // A missing cache handler, cache parameters or file name means there is no cache.
            // Returning null tells the caller to download.
            if (_handler is not ICacheResultHandler<T> cache || cache.CacheParameters == null || string.IsNullOrEmpty(cache.GetFileName()))
            {
                return null;
            }

            // Directories are tried in the order given; the first file that reads, processes and
            // validates wins.
            foreach (var directory in cache.CacheParameters.EnumerateDirectories())
            {
                string path = Path.Combine(directory, cache.GetFileName());
                if (!File.Exists(path))
                {
                    continue;
                }

                try
                {
                    var bytes = await File.ReadAllBytesAsync(path, token);
                    var data = await cache.ProcessBytes(bytes, token);
                    // A result that fails validation falls through to the next directory, and if
                    // none passes, to the download.
                    if (await cache.ValidateResult(data))
                    {
                        return new CacheResult<T>(data);
                    }
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception)
                {
                    // A broken cache file is ignored and the data is downloaded again.
                }
            }

            return null;
        }

        private async Task<IResult<T>> GetFromServerAsync(CancellationToken token)
        {
            if (_handler is not IServerResultHandler<T> server || _dispatcher == null)
            {
                // Without a server handler or a dispatcher nothing can be downloaded, so a failed
                // result is returned. Its FromCache is false, because the exception constructor
                // doesn't set it.
                return new CacheResult<T>(new InvalidOperationException($"No source for {typeof(T).Name}"));
            }

            Exception lastError = null;
            long statusCode = 0;
            // RepeatNum counts retries: a RepeatNum of 2 gives 3 attempts, and 0 or a negative
            // value still gives 1.
            int attempts = Math.Max(1, server.RepeatNum + 1);
            for (int i = 0; i < attempts; i++)
            {
                token.ThrowIfCancellationRequested();
                try
                {
                    // A fresh request is built from the handler for each attempt.
                    var response = await _dispatcher.SendAsync(server.GetURLRequest(), token);
                    statusCode = response.StatusCode;
                    var data = await server.ProcessURLResponse(response, token);
                    if (await server.ValidateResult(data))
                    {
                        // Only the raw response bytes of a validated result are cached, so a later
                        // cache read runs them through ProcessBytes again.
                        WriteCache(response.Data);
                        return new ServerResult<T>(data, statusCode);
                    }

                    // An answer whose processed data fails validation is retried like a failed
                    // request.
                    lastError = new InvalidDataException($"Invalid {typeof(T).Name} from {response.Url}");
                }
                catch (OperationCanceledException) when (token.IsCancellationRequested)
                {
                    // Only the caller's cancellation ends the retries; other cancellations, such
                    // as a request timeout, count as a failed attempt.
                    throw;
                }
                catch (Exception e)
                {
                    lastError = e;
                    // The status of a non-2xx answer reported by the dispatcher is kept; other
                    // errors leave the last known code unchanged.
                    statusCode = e is ServerResponseException serverError ? serverError.StatusCode : statusCode;
                }
            }

            // After the last attempt, the last error is returned with the last status code, which
            // is 0 if no answer ever arrived.
            return new ServerResult<T>(lastError, statusCode);
        }

        private void WriteCache(byte[] bytes)
        {
            if (_handler is not ICacheResultHandler<T> cache || cache.CacheParameters == null || string.IsNullOrEmpty(cache.GetFileName()))
            {
                return;
            }

            // Writes to the first directory that accepts the file. IO and access errors move on to
            // the next directory; other exceptions are not caught here.
            foreach (var directory in cache.CacheParameters.EnumerateDirectories())
            {
                try
                {
                    Directory.CreateDirectory(directory);
                    File.WriteAllBytes(Path.Combine(directory, cache.GetFileName()), bytes);
                    return;
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }
    }
}
