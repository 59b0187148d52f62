/*
 * Holds either data or an exception. Success just means no exception, so a null data result still
 * counts as success. FromCache is set only through the data constructor.
 */
using System;

namespace MapOperator.Runtime.Providers
{
    public class Result<T> : IResult<T>
    {
        public T Data { get; }
        public Exception Exception { get; }
        public bool FromCache { get; }
        public bool IsSuccess => Exception == null;

        public Result(T data, bool fromCache = false)
        {
            Data = data;
            FromCache = fromCache;
        }

        public Result(Exception exception)
        {
            Exception = exception;
        }
    }
}
