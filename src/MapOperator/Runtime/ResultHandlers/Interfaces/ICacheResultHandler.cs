/*
 * Extends a result handler with a cache location and file name, and turns stored bytes back into a
 * T.
 */
using System.Threading;
using System.Threading.Tasks;
using MapOperator.Runtime.Configs.Parameters;

namespace MapOperator.Runtime.ResultHandlers.Interfaces
{
    public interface ICacheResultHandler<T> : IResultHandler<T>
    {
        CacheParameters CacheParameters { get; }

        string GetFileName();

        Task<T> ProcessBytes(byte[] bytes, CancellationToken cancellationToken);
    }
}
