/*
 * Adds nothing to a save. On load, it asks the events loader to restore the active markers.
 */
using Serialization;
using Serialization.SaveLoaders;
using Zenject;

public class MarkersLoader : SerializableType
{
    [Inject] private EventsSavedLoader _eventsSavedLoader;

    public override void InitSerializedObjectInfo(OnSaveSignal saveSignal)
    { }

    public override void Load()
    {
        _eventsSavedLoader.LoadActiveMarkers();
    }
}
