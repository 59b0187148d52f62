// One declared signal (type and id) with its subscribers.
using System;
using System.Collections.Generic;

namespace Zenject
{
    internal class SignalDeclaration
    {
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        public void Add(object callback, Action<object> handler)
        {
            _subscriptions.Add(new Subscription { Callback = callback, Handler = handler });
        }

        public bool Remove(object callback)
        {
            var index = _subscriptions.FindIndex(s => s.Callback.Equals(callback));
            if (index < 0)
            {
                return false;
            }
            _subscriptions[index].Removed = true;
            _subscriptions.RemoveAt(index);
            return true;
        }

        public void Fire(object signal)
        {
            foreach (var subscription in _subscriptions.ToArray())
            {
                if (!subscription.Removed)
                {
                    subscription.Handler(signal);
                }
            }
        }

        private class Subscription
        {
            public object Callback;
            public Action<object> Handler;
            public bool Removed;
        }
    }
}
