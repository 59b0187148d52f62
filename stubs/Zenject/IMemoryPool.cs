// Stand-in for Zenject's IMemoryPool: returns an item to the pool it came from.
namespace Zenject
{
    public interface IMemoryPool
    {
        void Despawn(object item);
    }
}
