// Stand-in for Zenject's older Factory<T> name: the same as PlaceholderFactory<T>.
namespace Zenject
{
    public class Factory<TValue> : PlaceholderFactory<TValue>
    {
    }
}
