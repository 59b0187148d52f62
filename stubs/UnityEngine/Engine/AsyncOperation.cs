// Stand-in for Unity's AsyncOperation: a piece of work finished on a later frame; a coroutine can wait on it.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }
        public bool allowSceneActivation { get; set; } = true;

        /// <summary>The stand-in has nothing to read in, so a load stands ready to activate at once.</summary>
        public float progress => isDone ? 1f : 0.9f;

        protected internal override bool KeepWaiting => !isDone;

        internal void Complete()
        {
            isDone = true;
        }
    }
}
