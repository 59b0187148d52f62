/*
 * Captures the expedition scavenging state: the scavenging volume, one serialized entry per
 * available expedition tile, and every checked tile coordinate with its availability flag.
 * Serialize assigns new lists for both collections on every call, so a repeated call never appends
 * to an earlier result. Tile entries keep the order of the grid controller's list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Expedition;
using Gameplay.GameResources;
using Gameplay.Mood;
using MapOperator.Runtime.Geography.Coordinates;
using Newtonsoft.Json;
using Serialization;
using Serialization.Data.Citizens;

public class ExpeditionControllerSerialized : ISerializedObjectInfo<ExpeditionScavengeController>
{
    [JsonProperty] public float VolumeForScavengingOnExpeditionTrigger { get; private set; }
    [JsonProperty] public List<ExpeditionTileSerialized> ExpeditionTiles { get; private set; }

    [JsonProperty] public List<AvailableGoogleGeoTileCoordinate> AvailableTilesCords { get; private set; }

    public void Serialize(ExpeditionScavengeController expeditionScavengeController)
    {
        ExpeditionGridController expeditionGridController = expeditionScavengeController.ExpeditionGridController;
        VolumeForScavengingOnExpeditionTrigger = expeditionScavengeController.VolumeForScavengingOnExpeditionTrigger;

        ExpeditionTiles = new List<ExpeditionTileSerialized>();

        for (int i = 0; i < expeditionGridController.AvailableExpeditionTiles.Count; i++)
        {
            ExpeditionTiles.Add(new ExpeditionTileSerialized(expeditionGridController.AvailableExpeditionTiles[i]));
        }

        // The checked-tiles dictionary is flattened into a list of coordinate/flag pairs, presized
        // to the dictionary's count. Each coordinate is then written as a JSON object rather than
        // as a dictionary key string.
        AvailableTilesCords = new(expeditionGridController.CheckedAvailableTiles.Count);

        foreach (KeyValuePair<GoogleGeoTileCoordinate, bool> checkedAvailableTile in expeditionGridController
                     .CheckedAvailableTiles)
        {
            AvailableTilesCords.Add(new AvailableGoogleGeoTileCoordinate(checkedAvailableTile.Key,
                checkedAvailableTile.Value));
        }
    }

    /// <summary>
    /// Pairs one coordinate with its availability flag. The private setters are filled by this
    /// constructor when saving and through JsonProperty when loading.
    /// </summary>
    public struct AvailableGoogleGeoTileCoordinate
    {
        [JsonProperty] public GoogleGeoTileCoordinate Cords { get; private set; }
        [JsonProperty] public bool Available { get; private set; }

        public AvailableGoogleGeoTileCoordinate(GoogleGeoTileCoordinate cords, bool available)
        {
            Cords = cords;
            Available = available;
        }
    }
}
