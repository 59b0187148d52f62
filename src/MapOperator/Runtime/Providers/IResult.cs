/*
 * Outcome of a load: its data or exception, and whether it came from the cache.
 */
using System;

namespace MapOperator.Runtime.Providers
{
    public interface IResult<out T>
    {
        T Data { get; }
        Exception Exception { get; }
        bool IsSuccess { get; }
        bool FromCache { get; }
    }
}
