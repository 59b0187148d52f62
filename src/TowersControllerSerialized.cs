/*
 * Saves every tower of the controller as a defensible-structure record, keeping list order and
 * replacing any earlier list on each call. A controller with no towers gives an empty list.
 */
using Gameplay.Rebuilding.Towers;
using Newtonsoft.Json;
using Serialization;
using Serialization.Data.MapObjects;
using System.Collections.Generic;

public class TowersControllerSerialized : ISerializedObjectInfo<TowersController>
{
    [JsonProperty] public List<SerializedDefensibleStructure> Towers { get; private set; }

    public void Serialize(TowersController serializableType)
    {
        Towers = new List<SerializedDefensibleStructure>();

        for (var i = 0; i < serializableType.Towers.Count; i++)
        {
            Tower structureInfo = serializableType.Towers[i];
            Towers.Add(new SerializedDefensibleStructure(structureInfo));
        }
    }
}
