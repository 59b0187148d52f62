/*
 * Snapshots one expedition tile: its coordinates, lair marks, fight and scavenging flags, last
 * horde spawn time, and the characters inside. If scavenging has begun, it also keeps the progress
 * and the resource crates still to find. The JSON reader uses the parameterless constructor.
 */
using System.Collections.Generic;
using System.Linq;
using Expedition;
using Gameplay.GameResources;
using Gameplay.Units.Characters;
using Gameplay.Units.Virtual;
using MapOperator.Runtime.Geography.Coordinates;
using Newtonsoft.Json;
using Serialization.Data.Citizens;
using Serialization.Data.MapObjects;
using Sirenix.Utilities;

public class ExpeditionTileSerialized
{
    [JsonProperty] public GoogleGeoTileCoordinate Coords { get; private set; }

    [JsonProperty] public bool IsScavengingInitialized { get; private set; }

    [JsonProperty] public float ScavengedProgress01 { get; private set; }
    [JsonProperty] public int MarkedAsLairCount { get; private set; }
    [JsonProperty] public bool IsFightInside { get; private set; }

    [JsonProperty] public float LastSpawnedHordeTime { get; private set; }

    [JsonProperty] public List<CharacterSerializedInfo> CharactersInside { get; private set; }
    [JsonProperty] public List<ResourceCrate> ResourcesToFind { get; private set; }

    public ExpeditionTileSerialized()
    {
    }

    public ExpeditionTileSerialized(ExpeditionTilerTile expeditionTile)
    {
        Coords = expeditionTile.Coords;
        MarkedAsLairCount = expeditionTile.MarkedAsLairCount;
        IsFightInside = expeditionTile.IsFightInside;
        IsScavengingInitialized = expeditionTile.IsScavengingInitialized;
        LastSpawnedHordeTime = expeditionTile.LastSpawnedHordeTime;

        CharactersInside = new List<CharacterSerializedInfo>();

        // Iterates a ToList copy of the occupants. Only concrete Character instances are kept, so
        // any other ICharacter on the tile is left out of the save.
        foreach (ICharacter characterInside in expeditionTile.CharactersInside.ToList())
        {
            if (characterInside is Character character)
            {
                CharactersInside.Add(new CharacterSerializedInfo(character));
            }
        }

        // Without initialized scavenging or a scavenge work, ScavengedProgress01 stays 0 and
        // ResourcesToFind stays null. Otherwise the crates are copied into a new list.
        if (expeditionTile.IsScavengingInitialized && expeditionTile.ScavengeWork != null)
        {
            ScavengedProgress01 = expeditionTile.GetScavengeProgress();
            ResourcesToFind =
                new List<ResourceCrate>(expeditionTile.ScavengeWork.ResourcesToFind);
        }
    }
}
