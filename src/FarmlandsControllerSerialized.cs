/*
 * Saves every farmland of the controller as a placeable-structure record, in list order. Each call
 * builds a new list, and a controller with no farmlands yields an empty list rather than null.
 */
using Gameplay.Rebuilding.Farmlands;
using Newtonsoft.Json;
using Serialization;
using Serialization.Data.MapObjects;
using System.Collections.Generic;

public class FarmlandsControllerSerialized : ISerializedObjectInfo<FarmlandsController>
{
    [JsonProperty] public List<SerializedPlaceableStructure> Farmlands { get; private set; }


    public void Serialize(FarmlandsController serializableType)
    {
        Farmlands = new List<SerializedPlaceableStructure>();

        for (var i = 0; i < serializableType.Farmlands.Count; i++)
        {
            Farmland structureInfo = serializableType.Farmlands[i];
            Farmlands.Add(new SerializedPlaceableStructure(structureInfo));
        }
    }
}
