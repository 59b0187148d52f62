// Lets a container hand a memory pool the binding that makes its items, and spawn from it untyped.
namespace Zenject
{
    internal interface IPoolSetup
    {
        void Setup(BindInfo item);

        object Spawn(object[] args);
    }
}
