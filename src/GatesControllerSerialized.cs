/*
 * Saves every gate of the controller as a defensible-structure record, so each entry carries the
 * attack timer and icon scale on top of the placeable data. The list is rebuilt on each call.
 */
using Gameplay.Rebuilding.Gates;
using Newtonsoft.Json;
using Serialization;
using Serialization.Data.MapObjects;
using System.Collections.Generic;

public class GatesControllerSerialized : ISerializedObjectInfo<GatesController>
{
    [JsonProperty] public List<SerializedDefensibleStructure> Gates { get; private set; }
    
    public void Serialize(GatesController serializableType)
    {
        Gates = new List<SerializedDefensibleStructure>();

        for (var i = 0; i < serializableType.Gates.Count; i++)
        {
            Gate structureInfo = serializableType.Gates[i];
            Gates.Add(new SerializedDefensibleStructure(structureInfo));
        }
    }
}
