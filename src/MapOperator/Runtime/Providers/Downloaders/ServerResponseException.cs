/*
 * Marks a non-success HTTP answer and keeps its status code for the caller.
 */
using System;

namespace MapOperator.Runtime.Providers.Downloaders
{
    public class ServerResponseException : Exception
    {
        public long StatusCode { get; }

        public ServerResponseException(string message, long statusCode) : base(message)
        {
            StatusCode = statusCode;
        }
    }
}
