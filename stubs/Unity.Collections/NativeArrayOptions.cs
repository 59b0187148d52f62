// Stand-in for Unity's NativeArrayOptions: whether new native memory is cleared (managed memory always is).
namespace Unity.Collections
{
    public enum NativeArrayOptions
    {
        UninitializedMemory = 0,
        ClearMemory = 1
    }
}
