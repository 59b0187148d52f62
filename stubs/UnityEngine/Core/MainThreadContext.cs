// Part of the frame loop stand-in: like Unity's synchronization context, runs await continuations posted during a frame in the next frame's update.
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    internal sealed class MainThreadContext : SynchronizationContext
    {
        private readonly object _lock = new object();
        private List<(SendOrPostCallback, object)> _pending = new List<(SendOrPostCallback, object)>();
        private int _operations;

        /// <summary>Whether async work begun on the loop (async void methods, web requests) still waits for its end.</summary>
        internal bool Busy => _operations > 0;

        public override void OperationStarted() => Interlocked.Increment(ref _operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref _operations);

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (_lock)
            {
                _pending.Add((d, state));
            }
        }

        public override void Send(SendOrPostCallback d, object state) => d(state);

        public override SynchronizationContext CreateCopy() => this;

        public void Run()
        {
            List<(SendOrPostCallback, object)> work;
            lock (_lock)
            {
                work = _pending;
                _pending = new List<(SendOrPostCallback, object)>();
            }
            foreach ((SendOrPostCallback callback, object state) in work)
            {
                try
                {
                    callback(state);
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
