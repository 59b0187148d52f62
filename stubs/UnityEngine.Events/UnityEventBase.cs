// Stand-in for Unity's UnityEventBase: keeps the runtime listeners of an event.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public abstract class UnityEventBase
    {
        private readonly List<Delegate> _listeners = new List<Delegate>();

        protected void AddCall(Delegate listener)
        {
            if (listener != null)
            {
                _listeners.Add(listener);
            }
        }

        protected void RemoveCall(Delegate listener)
        {
            _listeners.RemoveAll(l => l.Equals(listener));
        }

        protected Delegate[] GetCalls()
        {
            return _listeners.ToArray();
        }

        public void RemoveAllListeners()
        {
            _listeners.Clear();
        }
    }
}
