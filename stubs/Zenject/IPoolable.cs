// Stand-in for Zenject's IPoolable family: told by its pool when it is spawned (with the spawn arguments) and despawned.
namespace Zenject
{
    public interface IPoolable
    {
        void OnSpawned();

        void OnDespawned();
    }

    public interface IPoolable<in TParam1>
    {
        void OnSpawned(TParam1 p1);

        void OnDespawned();
    }

    public interface IPoolable<in TParam1, in TParam2>
    {
        void OnSpawned(TParam1 p1, TParam2 p2);

        void OnDespawned();
    }

    public interface IPoolable<in TParam1, in TParam2, in TParam3>
    {
        void OnSpawned(TParam1 p1, TParam2 p2, TParam3 p3);

        void OnDespawned();
    }
}
