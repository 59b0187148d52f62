/*
 * Adds the structure's placement to the interaction data. The position comes from
 * Structure.Position, and the world Euler angles and local scale come from its transform; all
 * three are bundled into one map-object record. The empty constructor serves loading.
 */
using Gameplay.Rebuilding;
using Gameplay.Rebuilding.Farmlands;
using Gameplay.Rebuilding.Towers;
using Gameplay.Rebuilding.Walls;
using Newtonsoft.Json;
using Serialization.Data.MapObjects;
using UnityEngine;

public class SerializedPlaceableStructure : SerializedStructureWithInteraction
{
    [JsonProperty] public SerializedMapObject SerializedMapObject { get; private set; }

    public SerializedPlaceableStructure()
    {
    }

    public SerializedPlaceableStructure(Structure structure) : base(structure)
    {
        Transform structureTransform = structure.transform;

        SerializedMapObject = new SerializedMapObject(structure.Position, structureTransform.eulerAngles,
            structureTransform.localScale);
    }
}
