// Stand-in for Unity's WaitForFixedUpdate: makes a coroutine wait until after the next fixed step.
namespace UnityEngine
{
    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }
}
