/*
 * Saveable object that sets up its info from a save signal, loads, and receives a Zenject
 * SignalBus.
 */
using Zenject;

namespace Serialization
{
    public interface ISerializableType
    {
        void InitSerializedObjectInfo( OnSaveSignal saveSignal );
        void Load();

        void InjectSignalBus( SignalBus signalBus );
    }
}
