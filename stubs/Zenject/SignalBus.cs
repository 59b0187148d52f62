// Stand-in for Zenject's SignalBus: delivers a fired signal to every subscriber of its type and id; signals must be declared in this container or a parent.
using System;

namespace Zenject
{
    public class SignalBus
    {
        private readonly DiContainer _container;

        public SignalBus(DiContainer container)
        {
            _container = container;
        }

        public void DeclareSignal<TSignal>(object identifier = null)
        {
            _container.DeclareSignal(typeof(TSignal), identifier);
        }

        public void Fire<TSignal>()
        {
            var declaration = Find(typeof(TSignal), null, true);
            declaration.Fire(Activator.CreateInstance<TSignal>());
        }

        public void Fire(object signal)
        {
            FireId(null, signal);
        }

        public void FireId(object identifier, object signal)
        {
            // Delivery here is always immediate. Zenject queues signals declared with RunAsync
            // until its next tick.
            Find(signal.GetType(), identifier, true).Fire(signal);
        }

        public void Subscribe<TSignal>(Action callback)
        {
            Find(typeof(TSignal), null, true).Add(callback, s => callback());
        }

        public void Subscribe<TSignal>(Action<TSignal> callback)
        {
            SubscribeId<TSignal>(null, callback);
        }

        public void SubscribeId<TSignal>(object identifier, Action<TSignal> callback)
        {
            // Zenject asserts against subscribing one callback twice. This stub adds a second
            // subscription.
            Find(typeof(TSignal), identifier, true).Add(callback, s => callback((TSignal)s));
        }

        public void Unsubscribe<TSignal>(Action callback)
        {
            Remove(typeof(TSignal), null, callback, true);
        }

        public void Unsubscribe<TSignal>(Action<TSignal> callback)
        {
            Remove(typeof(TSignal), null, callback, true);
        }

        public void UnsubscribeId<TSignal>(object identifier, Action<TSignal> callback)
        {
            Remove(typeof(TSignal), identifier, callback, true);
        }

        public void TryUnsubscribe<TSignal>(Action callback)
        {
            Remove(typeof(TSignal), null, callback, false);
        }

        public void TryUnsubscribe<TSignal>(Action<TSignal> callback)
        {
            Remove(typeof(TSignal), null, callback, false);
        }

        public void TryUnsubscribeId<TSignal>(object identifier, Action<TSignal> callback)
        {
            Remove(typeof(TSignal), identifier, callback, false);
        }

        private void Remove(Type type, object identifier, object callback, bool required)
        {
            var declaration = Find(type, identifier, required);
            if (declaration != null && !declaration.Remove(callback) && required)
            {
                throw new ZenjectException($"Called unsubscribe for signal '{type.Name}' but could not find the subscription");
            }
        }

        private SignalDeclaration Find(Type type, object identifier, bool required)
        {
            for (var container = _container; container != null; container = container.ParentContainer)
            {
                if (container.SignalDeclarations.TryGetValue((type, identifier), out var declaration))
                {
                    return declaration;
                }
            }
            if (required)
            {
                throw new ZenjectException($"Signal '{type.Name}'" + (identifier != null ? $" with id '{identifier}'" : "") + " was not declared");
            }
            return null;
        }
    }
}
