// Part of the frame loop stand-in: like Unity's synchronization context, runs await continuations posted during a frame in the next frame's update.
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    internal sealed class MainThreadContext : SynchronizationContext
    {
        private readonly object _lock = new object();
        private List<(SendOrPostCallback, object)> _pending = new List<(SendOrPostCallback, object)>();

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
