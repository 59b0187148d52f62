// Stand-in for Unity's Allocator: the lifetime of native memory (all memory is managed here).
namespace Unity.Collections
{
    public enum Allocator
    {
        Invalid = 0,
        None = 1,
        Temp = 2,
        TempJob = 3,
        Persistent = 4
    }
}
