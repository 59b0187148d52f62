/*
 * Captures an event marker's position, visibility, spawn settings, mission and clicked object as
 * JSON data. Null members are left out of the output.
 */
using System;
using EventsSystem;
using Gameplay.Rebuilding;
using Gameplay.Vehicles;
using Newtonsoft.Json;
using SpawnSystem;
using UnityEngine;

[JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
public class EventMarkerSerializedData
{
    [JsonProperty]
    public Vector3 Position { get; private set; }

    [JsonProperty]
    public string Id { get; private set; }

    [JsonProperty]
    public bool Hidden { get; private set; }

    [JsonProperty]
    public Type ClickableType { get; private set; }

    [JsonProperty]
    public string ClickableId { get; private set; }

    [JsonProperty]
    public SpawnSettings.PlaceTypeToSpawn PlaceTypeToSpawn { get; private set; }

    [JsonProperty]
    public string MissionId { get; private set; }

    [JsonProperty]
    public SpawnSettings SpawnSettings { get; private set; }

    /// <summary>
    /// Parameterless constructor used when the JSON is read back.
    /// </summary>
    public EventMarkerSerializedData()
    {
    }

    public EventMarkerSerializedData(EventMarker eventMarker)
    {
        Position = eventMarker.Position;
        Id = eventMarker.Id;
        // Stored inverted, so a visible marker saves Hidden as false.
        Hidden = !eventMarker.Visible;
        PlaceTypeToSpawn = eventMarker.ExactPlaceType;
        MissionId = eventMarker.MissionId;
        SpawnSettings = eventMarker.SpawnSettings;

        // Markers without a clickable object keep a null type and id, and both are omitted from
        // the JSON.
        if (eventMarker.Clickable == null)
            return;

        ClickableType = eventMarker.Clickable.GetType();

        // An id is recorded only for structures and vehicles; any other clickable keeps its type
        // but no id.
        if (eventMarker.Clickable is Structure interactObject)
            ClickableId = interactObject.GetId();
        else if (eventMarker.Clickable is Vehicle vehicle)
            ClickableId = vehicle.Id;
    }
}
