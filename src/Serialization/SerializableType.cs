/*
 * Base for saveable systems. Zenject method injection hands over the SignalBus and immediately
 * subscribes InitSerializedObjectInfo to save signals, while Load reacts to load signals only
 * after SubscribeLoadSignal is called.
 */
using System;
using Zenject;

namespace Serialization
{
    public abstract class SerializableType : ISerializableType, IDisposable
    {
        protected SignalBus SignalBus;

        public abstract void InitSerializedObjectInfo(OnSaveSignal saveSignal);
        public abstract void Load();
        
        [Inject]
        public void InjectSignalBus(SignalBus signalBus)
        {
            SignalBus = signalBus;
            SignalBus.Subscribe<OnSaveSignal>(InitSerializedObjectInfo);
        }
        
        /// <summary>
        /// TryUnsubscribe lets disposal work whether or not the load subscription was ever made.
        /// Overrides must call base to drop both subscriptions.
        /// </summary>
        public virtual void Dispose()
        {
            SignalBus.TryUnsubscribe<OnSaveSignal>(InitSerializedObjectInfo);
            SignalBus.TryUnsubscribe<OnLoadSignal>(Load);
        }
        
        /// <summary>
        /// Requires injection first, since SignalBus is null until InjectSignalBus runs.
        /// </summary>
        public void SubscribeLoadSignal()
        {
            SignalBus.Subscribe<OnLoadSignal>(Load);
        }
    }
}
