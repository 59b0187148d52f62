// Stand-in for Zenject's IFactory family: a factory creating a TValue from up to four arguments.
namespace Zenject
{
    public interface IFactory<out TValue>
    {
        TValue Create();
    }

    public interface IFactory<in TParam1, out TValue>
    {
        TValue Create(TParam1 param1);
    }

    public interface IFactory<in TParam1, in TParam2, out TValue>
    {
        TValue Create(TParam1 param1, TParam2 param2);
    }

    public interface IFactory<in TParam1, in TParam2, in TParam3, out TValue>
    {
        TValue Create(TParam1 param1, TParam2 param2, TParam3 param3);
    }

    public interface IFactory<in TParam1, in TParam2, in TParam3, in TParam4, out TValue>
    {
        TValue Create(TParam1 param1, TParam2 param2, TParam3 param3, TParam4 param4);
    }
}
