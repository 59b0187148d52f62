/*
 * Adds the building's scavenge progress to the base structure info. The empty constructor serves
 * JSON loading.
 */
using Gameplay.Buildings;
using Serialization;

public class SerializedStructureMarkedForScavenge: SerializedStructureInfo
{
    [Newtonsoft.Json.JsonProperty] public float ScavengedProgress01 { get; private set; }
    public SerializedStructureMarkedForScavenge()
    {
    }

    public SerializedStructureMarkedForScavenge(Building building) : base(building)
    {
        ScavengedProgress01 = building.GetScavengeProgress();
    }
}
