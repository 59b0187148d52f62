using System;

namespace MapOperator.Runtime.Providers
{
    /// <summary>
    /// A result that came from (or failed at) the servers, with the last HTTP status code (0 when no
    /// answer arrived).
    /// </summary>
    public class ServerResult<T> : Result<T>
    {
        public long HTTPResponseCode { get; }

        public ServerResult(T data, long httpResponseCode) : base(data)
        {
            HTTPResponseCode = httpResponseCode;
        }

        public ServerResult(Exception exception, long httpResponseCode) : base(exception)
        {
            HTTPResponseCode = httpResponseCode;
        }
    }
}
