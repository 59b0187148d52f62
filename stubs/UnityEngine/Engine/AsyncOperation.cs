// Stand-in for Unity's AsyncOperation: a piece of work finished on a later frame; a coroutine can wait on it.
using System;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        private Action<AsyncOperation> _completed;

        public bool isDone { get; private set; }
        public bool allowSceneActivation { get; set; } = true;

        /// <summary>Like Unity, 0.9 while held back by allowSceneActivation, 1 when done.</summary>
        public float progress => isDone ? 1f : allowSceneActivation ? 0f : 0.9f;

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (isDone)
                {
                    value?.Invoke(this);
                }
                else
                {
                    _completed += value;
                }
            }
            remove => _completed -= value;
        }

        protected internal override bool KeepWaiting => !isDone;

        internal void Complete()
        {
            if (isDone)
            {
                return;
            }

            isDone = true;
            Action<AsyncOperation> handlers = _completed;
            _completed = null;
            handlers?.Invoke(this);
        }
    }
}
