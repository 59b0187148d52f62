/*
 * Saves every wall as a defensible-structure record, in a list presized to the wall count, so
 * walls also keep their attack timer and icon scale. Each call replaces the previous list.
 */
using System.Collections.Generic;
using Gameplay.Rebuilding.Walls;
using Newtonsoft.Json;
using Serialization;
using Serialization.Data.MapObjects;

public class WallsControllerSerialized : ISerializedObjectInfo<WallsController>
{
    [JsonProperty] public List<SerializedDefensibleStructure> Walls { get; private set; }


    public void Serialize(WallsController serializableType)
    {
        Walls = new List<SerializedDefensibleStructure>(serializableType.Walls.Count); 
            
        for (var i = 0; i < serializableType.Walls.Count; i++)
        {
            Wall structureInfo = serializableType.Walls[i];
            Walls.Add(new SerializedDefensibleStructure(structureInfo));
        }
    }
}
