/*
 * Metadata written beside each save. It holds name, time, city, tile coordinates, padding, zoom,
 * app version and cheat flag. The JSON serializer uses the empty constructor and sets the private
 * setters through JsonProperty. The other constructor snapshots the current global state when a
 * save is made.
 */
using MapTiler;
using Newtonsoft.Json;
using UnityEngine;
using ZenjectExtensions.Installers;

public class SaveInfo
{
    [JsonProperty]
    public string Version { get; private set; }

    [JsonProperty]
    public string Name { get; set; }

    [JsonProperty]
    public System.DateTime DateTime { get; private set; }

    [JsonProperty]
    public string CityName { get; private set; }

    [JsonProperty]
    public Vector2Int Coordinates { get; private set; }

    [JsonProperty]
    public int Padding { get; private set; }

    [JsonProperty]
    public int Zoom { get; private set; }

    [JsonProperty]
    public bool CheatsEnabled { get; set; }

    public SaveInfo()
    {
    }

    /// <summary>
    /// Coordinates and padding are copied from SaveHandler and GameInitializer, so those must be
    /// set for the current map before this runs. The version is what SaveValidator later checks.
    /// </summary>
    public SaveInfo(string saveName, int zoom)
    {
        Name = saveName;
        DateTime = System.DateTime.Now;
        CityName = TileSelector.SelectedCityName;
        Coordinates = SaveHandler.Coordinates;
        Zoom = zoom;
        Padding = GameInitializer.Padding;
        Version = Application.version;
    }
}
