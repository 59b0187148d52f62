using System;

namespace MapOperator.Runtime.Providers
{
    /// <summary>
    /// A result read from (or failed at) the cache files.
    /// </summary>
    public class CacheResult<T> : Result<T>
    {
        public CacheResult(T data) : base(data, true)
        {
        }

        public CacheResult(Exception exception) : base(exception)
        {
        }
    }
}
