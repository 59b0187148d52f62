using System.Threading.Tasks;

namespace MapOperator.Runtime.ResultHandlers.Interfaces
{
    /// <summary>
    /// Turns downloaded or cached bytes into a T; RepeatNum is how many times a failed download is
    /// tried again.
    /// </summary>
    public interface IResultHandler<T>
    {
        int RepeatNum { get; }

        ValueTask<bool> ValidateResult(T result);
    }
}
