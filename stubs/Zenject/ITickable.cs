// Stand-in for Zenject's ITickable: called on every frame by the context's kernel.
namespace Zenject
{
    public interface ITickable
    {
        void Tick();
    }
}
