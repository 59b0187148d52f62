/*
 * Schedules an automatic save when the in-game clock reaches hour 6 or 18, and runs it on a later
 * tick once the game has started and no dialogue is active. HandleAutoSave only sets _needToSave.
 * Tick consumes that flag and starts RunAutoSave without awaiting it. RunAutoSave checks disk
 * space, pauses play, saves, restores play, and raises the start and end events around the save. A
 * static flag set by HandleLoadingSave skips one scheduled save after a save made at those hours
 * is loaded.
 */
using System;
using System.Threading.Tasks;
using Controllers.Pausing;
using Controllers.Time;
using DecisionPopup;
using MapEssentials;
using MapOperator.Runtime.Utils.Async;
using Settings;
using UI.Clock;
using UnityEngine;
using Zenject;
using ZenjectExtensions.Installers;

public class AutoSaveController : IDisposable, ITickable
{
    [Inject] private TimeController _timeController;
    [Inject] private Map _map;
    [Inject] private TransmissionSystem.TransmissionManager _transmissionManager;
    [Inject] private GameManager _gameManager;
    [Inject] private TimeSpeedSetter _timeSpeedSetter;
    [Inject] private PauseController _pauseController;
    [Inject] private DecisionPopupController _decisionPopupController;

    private bool _needToSave;
    private const int DayHour = 6;
    private const int NightHour = 18;
    private const int MinimumSpaceToUnlimitedSaves = 1000000000;

    private string _dayAutoSaveDirectoryName;
    private string _nightAutoSaveDirectoryName;

    /// <summary>
    /// Static because HandleLoadingSave is static and runs during loading. Every hour change clears
    /// it, and so does Dispose.
    /// </summary>
    private static bool _loadingAutoSave;

    private bool _stopGameplay = true;

    public event Action OnStartAutoSave;
    public event Action<bool> OnEndAutoSave;

    [Inject]
    private void Inject()
    {
        _timeController.OnHourChanged += HandleAutoSave;
        _map.OnGenerated += OnMapGenerated;
    }

    public void Dispose()
    {
        _timeController.OnHourChanged -= HandleAutoSave;
        _map.OnGenerated -= OnMapGenerated;

        ResetLoadingAutoSaveProperty();
    }

    private void OnMapGenerated(Map obj)
    {
        // Both names come from SaveHandler.SelectedTilesCoordinates at the moment the map is
        // generated, and they stay null until then.
        _dayAutoSaveDirectoryName = SaveHandler.SelectedTilesCoordinates + "-autoSave_day";
        _nightAutoSaveDirectoryName = SaveHandler.SelectedTilesCoordinates + "-autoSave_night";
    }

    private void HandleAutoSave()
    {
        // Example: after loading a save at hour 6.4, the flag is set, so the change to hour 6 is
        // skipped; the flag is then cleared, so hour 18 schedules a save.
        if (IsHourToAutoSave(TimeController.HourInt) && !_loadingAutoSave)
        {
            _needToSave = true;
        }

        ResetLoadingAutoSaveProperty();
    }

    private static bool IsHourToAutoSave(int hour) => hour == DayHour || hour == NightHour;

    public void Tick()
    {
        // While a dialogue is active the flag stays set, so the save is postponed rather than
        // dropped.
        if (!GameInitializer.IsGameStarted || !_needToSave || _transmissionManager.ActiveDialogueId != null)
            return;

        // Cleared before the save starts so that later ticks do not launch a second save.
        _needToSave = false;
        RunAutoSave().WrapErrors();
    }

    private async Task RunAutoSave()
    {
        if (!SaveHandler.IsThereMinimumSpaceToSave())
        {
            _decisionPopupController.ShowThereIsNoSpacePopup();
            // Returns before OnStartAutoSave, so no end event follows. The flag is already
            // cleared, so the next attempt waits for the next save hour.
            return;
        }

        OnStartAutoSave?.Invoke();
        var isDay = TimeController.IsHourBetween(DayHour, NightHour);

        var availableFreeSpace = DriveInfoHelper.GetAvailableSpaceByPath(SaveHandler.SavesDirPath);
        LogPrinter.PrintLog($"Saving the game started from the AutoSaveController, available space: {availableFreeSpace} minimum: {MinimumSpaceToUnlimitedSaves}", "SAVE SYSTEM - ");

        if (_stopGameplay)
            _gameManager.PauseGame();

        // Below the threshold, limited mode is stored in settings; this method never switches it
        // back off.
        if (availableFreeSpace < MinimumSpaceToUnlimitedSaves)
        {
            GameSettings.Instance.LimitAutoSaves = true;
            GameSettings.Instance.UpdateLimitAutoSavePrefs();
        }

        // In limited mode the save goes into the day or night directory, chosen by the current
        // hour; otherwise SaveGame receives null.
        var nameDirectoryToSave = GameSettings.Instance.LimitAutoSaves ? (isDay ? _dayAutoSaveDirectoryName : _nightAutoSaveDirectoryName) : null;
        var runSaveGame = SaveHandler.SaveGame(_map, nameDirectoryToSave);
        await runSaveGame;

        if (_stopGameplay)
        {
            // Play resumes only if the UI has not paused the game meanwhile; time-speed changes
            // are unblocked either way.
            if (!_pauseController.IsUIPaused)
                _gameManager.UnpauseGame();

            _timeSpeedSetter.UnblockTimeChanging();
        }

        OnEndAutoSave?.Invoke(runSaveGame.Result);
    }

    public static void HandleLoadingSave(float loadedGameplayHour)
    {
        // The hour is truncated, so 18.9 counts as 18 and 17.9 does not.
        if (IsHourToAutoSave((int)loadedGameplayHour))
            _loadingAutoSave = true;
    }

    private static void ResetLoadingAutoSaveProperty()
    {
        _loadingAutoSave = false;
    }
}
