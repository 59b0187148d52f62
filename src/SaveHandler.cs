/*
 * Static hub for saving and loading games. On save, OnSaveSignal fills a fresh SaveData. The info
 * file and screenshot are written, then the data JSON and map data are written in parallel, and
 * the fresh object replaces SaveData. Loading starts in LoadMap, which marks a folder and starts
 * tile loading. Init later reads that folder's data, and RunLoading fires OnLoadSignal when the
 * game starts. Init must run before SaveGame or RunLoading, because it stores the signal bus they
 * use. The last played folder name lives in PlayerPrefs and links these steps.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Commands;
using Controllers.Time;
using GameCustomization;
using Language;
using MapEssentials;
using MapOperator.Runtime.Configs.Parameters;
using MapOperator.Runtime.Geography.Coordinates;
using MapOperator.Runtime.Providers.IO;
using MapOperator.Runtime.Serializers;
using MapOperator.Runtime.Utils.Async;
using MapTiler;
using Serialization;
using Utilities.Extensions;
using ZenjectExtensions.Installers;
using JutsuGamesConfig.Runtime;
using UI;
using UnityEngine;
using Zenject;
using Debug = UnityEngine.Debug;

public static class SaveHandler
{
    /// <summary>
    /// PlayerPrefs key holding the folder name under SavesDirPath. Both saving and MarkToBeLoaded
    /// write it, and LoadSaveData reads the data file from it.
    /// </summary>
    private const string LastMapPlayedKey = "LastMapPlayed";
    private const string MapDataDirName = "MapData";
    /// <summary>
    /// The folder checks expect this name and the info name with ".json" appended.
    /// </summary>
    public const string SaveDataFileName = "data";
    public const string SaveInfoFileName = "info";
    private const string ScreenshotFileNameWithExtension = "screenshotMiniature.jpg";
    private const string PaddingPrefix = "-p_";
    /// <summary>
    /// Tile coordinates of the current map, set by SetSelectedTilesCoordinates and copied into each
    /// new SaveInfo.
    /// </summary>
    public static Vector2Int Coordinates;
    public static string SelectedTilesCoordinates { get; private set; }
    public static string LastMapPlayed => PlayerPrefs.GetString(LastMapPlayedKey);
    public static SaveData SaveData { get; private set; }

    /// <summary>
    /// Set by MarkToBeLoaded and cleared by Init once the save data has been read.
    /// </summary>
    private static bool IsLoadingSave { get; set; }
    private static SignalBus _signalBus;
    public static bool MarkedToLoadSave { get; private set; }
    public static bool LoadingData { get; private set; }
    public static readonly string SavesDirPath;
    /// <summary>
    /// One shared list. GetSavesFromYoungest clears and returns this same instance on every call.
    /// </summary>
    private static readonly List<SaveFileInfo> SaveFileInfoList = new();
    private static readonly Stopwatch Stopwatch;
    /// <summary>
    /// Reset to null when a load starts. It holds the stack trace if firing the load signal throws.
    /// </summary>
    public static string LoadSaveExceptionStackTrace;

    public const string SaveSystemLogPrefix = "SAVE SYSTEM - ";

    public static string SelectedMapCoordinatesWithDate()
    {
        // The timestamp uses local time in yyyyMMddTHHmmss format, so two saves of one map get
        // different folders only if they are at least a second apart.
        return $"{SelectedTilesCoordinates}-date_{DateTime.Now:yyyyMMddTHHmmss}";
    }

    public static string GetSaveFolderPath(string folderName)
    {
        return Path.Combine(SavesDirPath, folderName);
    }

    public static string GetSaveFilePath(string folderName)
    {
        return Path.Combine(GetSaveFolderPath(folderName), SaveDataFileName);
    }

    public static string GetSaveInfoPath(string directoryPath)
    {
        return Path.Combine(directoryPath, SaveInfoFileName);
    }

    private static CacheParameters GetCacheParameters(string saveFolderName)
    {
        // Map data cache is kept in the save's MapData subfolder as json files.
        return new CacheParameters(GetMapDataDirectory(saveFolderName), string.Empty, "json");
    }

    public static string GetMapDataDirectory(string saveFolderName)
    {
        return Path.Combine(GetSaveFolderPath(saveFolderName), MapDataDirName);
    }

    static SaveHandler()
    {
        // Runs on first use of the class and makes sure the Saves folder exists under
        // persistentDataPath.
        SavesDirPath = Path.Combine(Application.persistentDataPath, "Saves");
        SavesDirPath.CreateIfNotExists();
        Stopwatch = new Stopwatch();
    }

    private static void GenerateNewSaveData(Map map, GameCustomize gameCustomize)
    {
        var startingTile = map.TileGrid.StartingTile;
        var padding = GameInitializer.Padding;
        // The starting tile is shifted by the padding. For example, Tx 100, Ty 200 and padding 2
        // give (102, 198).
        var coordinates = new Vector2Int(startingTile.Tx + padding, startingTile.Ty - padding);
        SaveData = new SaveData(coordinates, map.GetGeoCoordinate(), gameCustomize);
        SetSelectedTilesCoordinates(coordinates.x, coordinates.y, startingTile.Zoom, padding);
    }

    public static void LoadMap(string saveFolderPath, SaveInfo saveInfo)
    {
        // Only the folder's name is kept. Later paths are rebuilt under SavesDirPath from it.
        var folderName = new DirectoryInfo(saveFolderPath).Name;
        MarkToBeLoaded(folderName);
        var coordinatesX = saveInfo.Coordinates.x;
        var coordinatesY = saveInfo.Coordinates.y;
        var zoom = saveInfo.Zoom;
        var padding = saveInfo.Padding;
        SetSelectedTilesCoordinates(coordinatesX, coordinatesY, zoom, padding);
        TileSelector.SetSelectedCityName(saveInfo.CityName);
        var cacheParameters = GetCacheParameters(folderName);
        LogPrinter.PrintLog($"Loading a save - x: {coordinatesX} y: {coordinatesY} zoom: {zoom} padding: {padding}",
            $"{SaveSystemLogPrefix}");
        MenuConsoleCommandsHandler.LoadTileWithConfiguration(coordinatesX, coordinatesY, zoom, padding, Vector2Int.zero,
            cacheParameters,
            Vector2.zero);
    }
    
    /// <summary>
    /// Returns the map data save's result. Any exception is logged, skips the remaining steps, and
    /// leaves the current SaveData in place.
    /// </summary>
    public static async Task<bool> SaveGame(Map map, string directoryName = null, string saveName = null)
    {
        Stopwatch.Start();
        bool result = false;
        // Stays true only when the folder already existed, meaning an existing save is being
        // overwritten.
        bool saveOverriden = true;
        try
        {
            var saveDataClone = new SaveData();
            // Subscribers write their state into this new object when the signal fires, and the
            // JSON write below uses it.
            _signalBus.Fire(new OnSaveSignal(saveDataClone));

            if (directoryName == null)
                directoryName = SelectedMapCoordinatesWithDate();

            SetLastPlayedMap(directoryName);
            var saveFolderPath = GetSaveFolderPath(directoryName);

            if (!Directory.Exists(saveFolderPath))
            {
                Directory.CreateDirectory(saveFolderPath);
                saveOverriden = false;
            }

            if (saveName == null)
                saveName = GetDefaultName(map);

            TakeSnapshot(Path.Combine(saveFolderPath, ScreenshotFileNameWithExtension));

            // saveFolderPath is already absolute, and Path.Combine drops earlier parts when a
            // later part is rooted. So these calls resolve inside that folder rather than nesting
            // under SavesDirPath again.
            var FilePath = GetSaveFilePath(saveFolderPath);
            var cacheParameters = GetCacheParameters(saveFolderPath);

            using var cts = new UnityCancellationTokenSource();

            // The info file is written synchronously before the two parallel writes start.
            SerializeSaveInfoByDirPath(saveFolderPath, new SaveInfo(saveName, map.TileGrid.StartingTile.Zoom));

            // Both writes run on the thread pool. The token only lets them be cancelled. Control
            // continues after both have finished.
            await Task.WhenAll(
                Task.Run(() =>
                {
                    Utilities.JsonSerializer.SaveJson(FilePath, saveDataClone);
                }, cts.Token),
                Task.Run(async () =>
                {
                    result = await map.Data.Save(cacheParameters, SerializerType.Json, cts.Token);
                }, cts.Token)
            );

            _signalBus.Fire(new OnSavedSignal(saveOverriden));
            // The old SaveData drops its subscriptions before the new one initializes with the
            // signal bus, so the two are never subscribed at once.
            SaveData.UnsubscribeEvents();
            saveDataClone.Init(_signalBus);
            SaveData = saveDataClone;
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }


        // Runs even after a logged exception. The reset makes the next save's timing start from
        // zero.
        Stopwatch.Stop();
        LogPrinter.PrintLog($"Saving game took {Stopwatch.Elapsed.TotalSeconds} seconds", $"{SaveSystemLogPrefix}");
        Stopwatch.Reset();
        return result;
    }

    public static string GetDefaultName(Map map)
    {
        // For example, city Oslo on day 3 at 7:05 gives "SELROZO OSLO, " plus the translated day
        // word with colons removed, then " 3, 07.05". The whole string is upper-cased.
        var timeSpan = TimeController.GetTimeSpan();
        return
            ($"SELROZO {GetCityName(map)}, {LEManager.Get("StaticTranslate.Day").Replace(":", string.Empty)} {TimeController.Day}, " +
             $"{timeSpan.Hours:00}.{timeSpan.Minutes:00}")
            .ToUpper();
    }

    public static string GetCityName(Map map)
    {
        var cityName = map.SuggestedPlace.name;

        // Falls back to the tile selector's city name when the map's suggested place has no name.
        if (string.IsNullOrEmpty(cityName))
            cityName = TileSelector.SelectedCityName;

        return cityName;
    }

    private static void SetLastPlayedMap(string mapFolderName)
    {
        PlayerPrefs.SetString(LastMapPlayedKey, mapFolderName);
    }

    private static void TakeSnapshot(string snapshotPath)
    {
        // Captures a 268 by 151 pixel miniature from the active game camera.
        ScreenShoter.CaptureScreenshotFromCamera(Cameras.GameCamera.Active.UnityCamera, snapshotPath, 268, 151);
    }

    /// <summary>
    /// Serializes the A* graphs with their nodes but without editor settings. Any old file is
    /// deleted before the async write; File.Delete does not throw when the file is absent.
    /// </summary>
    private static async Task SaveNavMesh(string folderPath, CancellationToken token)
    {
        var navFilePath = Path.Combine(folderPath, "navigationData.bytes");
        var serializeSettings = new Pathfinding.Serialization.SerializeSettings()
        {
            nodes = true,
            editorSettings = false
        };
        var data = AstarPath.active.data.SerializeGraphs(serializeSettings);
        File.Delete(navFilePath);
        await FileWriter.WriteFileAsync(navFilePath, data, token);
    }

    public static void Init(Map map, SignalBus signalBus, GameCustomize gameCustomize)
    {
        _signalBus = signalBus;
        // Captures the flag before it is cleared below, so callers can still tell that this
        // session came from a save.
        MarkedToLoadSave = IsLoadingSave;

        if (IsLoadingSave)
        {
            LoadSaveData();
            IsLoadingSave = false;
            // If the data file could not be read, a fresh game state is created instead.
            if (SaveData == null)
                GenerateNewSaveData(map, gameCustomize);
        }
        else
        {
            GenerateNewSaveData(map, gameCustomize);
        }

        SaveData.Init(signalBus);
    }

    private static void RunLoading()
    {
        try
        {
            LoadSaveExceptionStackTrace = null;
            LoadingData = true;
            // Subscribers restore their state during this call, and LoadingData is true while they
            // run. The exception is rethrown after its stack trace is stored.
            _signalBus.Fire<OnLoadSignal>();
            LoadingData = false;
        }
        catch (Exception e)
        {
            LoadSaveExceptionStackTrace = e.StackTrace;
            Console.WriteLine(e);
            throw;
        }
    }

    private static void LoadSaveData()
    {
        // Reads the data file from the last played folder set by MarkToBeLoaded.
        SaveData = Utilities.JsonSerializer.LoadJson<SaveData>(GetSaveFilePath(LastMapPlayed));
        if (SaveData == null)
            return;
        // Checks the saved content states against the initial content states in the config.
        SaveData.ContentStateController.ValidateMissingContent(
            Configs.GetConfig<ContentConfig>().InitialContentStates);
        // Passes the saved gameplay time, converted to hours, to the autosave controller.
        AutoSaveController.HandleLoadingSave(TimeController.GameplaySecondsToHour(SaveData.TimeData.GameplaySeconds));
        // OnLoadSignal is fired only once the game starts, not while the data is being read.
        GameInitializer.OnGameStart += RunLoading;
    }

    private static void MarkToBeLoaded(string saveFolderName)
    {
        IsLoadingSave = true;
        SetLastPlayedMap(saveFolderName);
        LoadingScreenCanvas.Instance.MarkIntroToBeSkipped();
    }

    private static void SetSelectedTilesCoordinates(int x, int y, int zoom, int padding)
    {
        Coordinates = new Vector2Int(x, y);
        // For example, x 102, y 198, zoom 15 and padding 2 give "tx_102-ty_198-zoom_15-p_2".
        SelectedTilesCoordinates = $"tx_{x}-ty_{y}-zoom_{zoom}{PaddingPrefix}{padding}";
    }

    [JetBrains.Annotations.UsedImplicitly]
    public static IEnumerable<string> GetSaveFolders()
    {
        // Returns full directory paths, not bare folder names.
        return Directory.GetDirectories(SavesDirPath);
    }

    private static bool IsMapDataDirExists(string saveDirectory)
    {
        var dataPath = Path.Combine(saveDirectory, MapDataDirName);
        var exists = Directory.Exists(dataPath);
        if (exists)
        {
            // The pattern matches any file name ending in "json". A folder with none counts as
            // missing.
            if (Directory.GetFiles(dataPath, "*json").Length == 0)
            {
                exists = false;
                Debug.LogError($"There is no file in the map data folder {dataPath}!");
            }
        }
        else
            Debug.LogError($"There is no map data folder {dataPath}!");

        return exists;
    }

    public static string GetScreenshotPath(string directory)
    {
        return Path.Combine(SavesDirPath, directory, ScreenshotFileNameWithExtension);
    }

    /// <summary>
    /// Skips folders missing the info file, the data file or a non-empty MapData folder. It also
    /// skips folders whose info cannot be read, logging the error. The rest are sorted newest
    /// first, because y is compared with x.
    /// </summary>
    public static List<SaveFileInfo> GetSavesFromYoungest()
    {
        if (SaveFileInfoList.Count > 0)
            SaveFileInfoList.Clear();

        if (Directory.Exists(SavesDirPath))
        {
            var directories = Directory.GetDirectories(SavesDirPath);

            foreach (var directory in directories)
            {
                if (IsMissingAtLeastOnSaveFile(directory))
                    continue;

                SaveInfo saveInfo = null;
                try
                {
                    saveInfo = LoadSaveInfoByDirPath(directory);
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }

                if (saveInfo != null)
                    SaveFileInfoList.Add(new SaveFileInfo(saveInfo, directory));
            }

            SaveFileInfoList.Sort((x, y) => DateTime.Compare(y.DateTime, x.DateTime));
        }

        return SaveFileInfoList;
    }

    private static bool IsMissingAtLeastOnSaveFile(string saveDirectory)
    {
        // Checks run in order and stop at the first missing item. The map data check also logs why
        // it failed.
        return !File.Exists(Path.Combine(saveDirectory, SaveInfoFileName + ".json")) ||
               !File.Exists(Path.Combine(saveDirectory, SaveDataFileName + ".json")) ||
               !IsMapDataDirExists(saveDirectory);
    }

    /// <summary>
    /// SaveData must already be set. Dictionary.Add throws if a coordinate repeats or is already in
    /// the dictionary.
    /// </summary>
    public static void LoadAvailableTilesData(
        Dictionary<GoogleGeoTileCoordinate, bool> dictonary)
    {
        if (SaveData.ExpeditionControllerSerialized.AvailableTilesCords == null)
            return;

        for (var i = 0; i < SaveData.ExpeditionControllerSerialized.AvailableTilesCords.Count; i++)
        {
            var expeditionInfo = SaveData.ExpeditionControllerSerialized.AvailableTilesCords[i];
            dictonary.Add(expeditionInfo.Cords, expeditionInfo.Available);
        }
    }

    public static SaveInfo LoadSaveInfoByDirPath(string dirPath)
    {
        return Utilities.JsonSerializer.LoadJson<SaveInfo>(GetSaveInfoPath(dirPath));
    }

    public static void SerializeSaveInfoByDirPath(string dirPath, SaveInfo saveInfo)
    {
        // Every info write records whether cheats are currently enabled.
        saveInfo.CheatsEnabled = Utilities.VersionText.CheatsEnabled;
        Utilities.JsonSerializer.SaveJson(GetSaveInfoPath(dirPath), saveInfo);
    }

    public static string GetLastPlayedMapDirectory()
    {
        return GetSaveFolderPath(LastMapPlayed);
    }

    public static bool IsThereMinimumSpaceToSave()
    {
        var freeSpace = DriveInfoHelper.GetAvailableSpaceByPath(SavesDirPath);
        Debug.Log($"Available space in the save directory: {freeSpace} bytes");
        // Requires strictly more than 50,000,000 bytes free.
        return freeSpace > 50 * 1000 * 1000; // 50 MB
    }
}
