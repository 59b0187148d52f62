/*
 * When the grid controller confirms a tile, gathers stats for the 3x3 block of tiles around it. It
 * sums their building counts, averages their water coverage as a percentage, and sends both to
 * analytics as a MAP_CHOSEN event, together with the tile coordinates, country and validation
 * error. One parameter dictionary is built at start and reused for every event, and its error key
 * is added or removed for each result.
 */
using System.Collections;
using System.Collections.Generic;
using MapEssentials;
using MapOperator.Runtime.Configs;
using MapOperator.Runtime.Data.Dto;
using MapOperator.Runtime.Geography.Coordinates;
using MapOperator.Runtime.Geography.Tiles;
using MapOperator.Runtime.Generators.Interfaces;
using MapOperator.Runtime.Generators.TileStats;
using MapOperator.Runtime.Providers.Downloaders;
using MapOperator.Runtime.Utils.Async;
using MapTiler.TileValidation;
using UnityEngine;
using MapConfig = MapEssentials.MapConfig;

public class TileSelectConfirmSender : MonoBehaviour
{
    [SerializeField] private MapConfig mapConfig;
    [SerializeField] private TilesGridController tilesGridController;
    [SerializeField] private TileStatsGeneratorConfig statsConfig;

    private readonly UnityCancellationTokenSource _unityCancellationTokenSource = new UnityCancellationTokenSource();
    private readonly string TileStatsWaterLandusageName = "water_geometry";

    private Dictionary<string, object> _tileParameters;

    private void Start()
    {
        InitEventSendParameters();
        // Subscribes after the dictionary exists, since each confirmation writes into it.
        tilesGridController.TileMarkConfirmed += OnTileMarkConfirmed;
    }

    /// <summary>
    /// Initializes the dictionary for analytics
    /// </summary>
    private void InitEventSendParameters()
    {
        _tileParameters = new Dictionary<string, object>()
        {
            { "tile15_x", 0 },
            { "tile15_y", 0 },
            { "tile_z", 15 },
            { "country", "" },
            { "buildingsNO", 0 },
            { "waterPercentage", 0.0F }
        };
    }


    private void OnTileMarkConfirmed(TileValidator.ValidationCallback result)
    {
        StartCoroutine(SendSelectedTilesSummary(tilesGridController.CurrentTileCoord, result));
    }

    private IEnumerator SendSelectedTilesSummary(Vector3Int tileCoords, TileValidator.ValidationCallback result)
    {
        // The grid anchors one tile lower in x and one higher in y than the selected tile, e.g.
        // selected (100,200) anchors at (99,201), and spans 3x3.
        var tileGrid = new TileGrid(
            new GoogleTile(tileCoords.x - 1, tileCoords.y + 1, tileCoords.z), new Vector2Int(3, 3), Vector2Int.zero,
            TileGridAlignment.ForwardReverse);

        TileStatsGenerator statsGenerator = new TileStatsGenerator(tileGrid,
            new DataRequestsDispatcher(new RequestsDispatcher(mapConfig.serversConfig)), statsConfig);
        // The coroutine waits for the whole stats run before reading results; the token belongs to
        // this component.
        var asyncAction = statsGenerator.RunAsync(_unityCancellationTokenSource.Token);
        yield return asyncAction.AsIEnumerator();
        var tileStatsResult = statsGenerator.GetResult();
        int buildingZoneCounter = 0;
        float waterPercentageAcc = 0.0F;
        foreach (TileStats t in tileStatsResult.Values)
        {
            buildingZoneCounter += t.buildings.count;

            TileLandusage waterLandusages =
                t.landusages.Find(p => p.type == TileStatsWaterLandusageName);
            float waterPercentage = 0.0F;
            if (waterLandusages != null)
            {
                // Area is a fraction, e.g. 0.35 becomes 35. Tiles without a water landusage add
                // nothing but still count in the average below.
                waterPercentage = waterLandusages.area * 100.0F;
                waterPercentageAcc += waterPercentage;
            }
        }

        // Divides by all returned tiles, e.g. 35, 0 and 10 over three tiles average 15; zero
        // results give NaN.
        waterPercentageAcc /= tileStatsResult.Values.Count;

        // Country is read from the controller when sending, after the stats run, while the
        // coordinates were captured at confirmation.
        SendTileChosenEvent(tileCoords.x, tileCoords.y, tileCoords.z, tilesGridController.CurrentTileCountry,
            buildingZoneCounter,
            waterPercentageAcc, result);
    }

    private void SendTileChosenEvent(int tx, int ty, float zoom, string country, int buildingsZoneNumber,
        float waterPercentage, TileValidator.ValidationCallback result)
    {
        _tileParameters["tile15_x"] = tx;
        _tileParameters["tile15_y"] = ty;
        // zoom arrives as a float, so tile_z changes from the int 15 set at start to a float
        // value.
        _tileParameters["tile_z"] = zoom;
        _tileParameters["country"] = country;
        _tileParameters["buildingsNO"] = buildingsZoneNumber;
        _tileParameters["waterPercentage"] = waterPercentage;

        // Any non-playable result stores its id under error; a playable one removes a key left by
        // an earlier event.
        if (result.type != TileValidator.ValidationResultType.TileIsPlayable)
        {
            if (_tileParameters.ContainsKey("error"))
            {
                _tileParameters["error"] = result.id;
            }
            else
            {
                _tileParameters.Add("error", result.id);
            }
        }
        else
        {
            if (_tileParameters.ContainsKey("error"))
            {
                _tileParameters.Remove("error");
            }
        }

        AnalyticsHandler.Instance.Send("MAP_CHOSEN", _tileParameters);
    }
}
