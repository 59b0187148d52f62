// Stand-in for Unity's Coroutine: a running routine of a MonoBehaviour, stepped by the frame loop.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal MonoBehaviour Owner;
        internal IEnumerator Routine;
        internal bool Done;
        internal object Waiting;
        internal float ResumeTime;
        internal int YieldFrame;
        internal int YieldPhase;

        internal Coroutine()
        {
        }

        protected internal override bool KeepWaiting => !Done;
    }
}
