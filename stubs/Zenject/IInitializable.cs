// Stand-in for Zenject's IInitializable: called once after the context's container is built.
namespace Zenject
{
    public interface IInitializable
    {
        void Initialize();
    }
}
