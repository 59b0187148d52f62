// Stand-in for Unity's YieldInstruction: the base of what a coroutine can wait on.
namespace UnityEngine
{
    public class YieldInstruction
    {
        protected internal virtual bool KeepWaiting => false;
    }
}
