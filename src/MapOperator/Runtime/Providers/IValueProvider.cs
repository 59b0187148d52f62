/*
 * Supplies one value of type T asynchronously, without taking a cancellation token.
 */
using System.Threading.Tasks;

namespace MapOperator.Runtime.Providers
{
    public interface IValueProvider<T>
    {
        ValueTask<T> GetResultAsync();
    }
}
