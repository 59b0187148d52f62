// Stand-in for Zenject's BindSignal chain: ToMethod subscribes a handler, called on the object resolved from the container, when the container is built.
using System;

namespace Zenject
{
    public class BindSignalBinder<TSignal>
    {
        private readonly DiContainer _container;

        internal BindSignalBinder(DiContainer container)
        {
            _container = container;
        }

        public BindSignalBinder<TSignal> ToMethod<TObject>(Action<TObject, TSignal> handler)
        {
            _container.AddRootAction(() => _container.Resolve<SignalBus>()
                .Subscribe<TSignal>(signal => handler(_container.Resolve<TObject>(), signal)));
            return this;
        }

        public void FromResolve()
        {
        }
    }
}
