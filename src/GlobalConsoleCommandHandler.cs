/*
 * Console command handler that registers its own GameCommand methods in Awake and logs the name of
 * every executed command. The commands switch language and re-import translation data, set logging
 * level, resolution and FPS limit, and show or hide an FPS display. Others open the bug reporter,
 * toggle the bug detector, clear navigation data, keep missing translations from falling back to
 * English, and delete all PlayerPrefs.
 */
using System.Linq;
using Commands;
using Commands.Attributes;
using Importers;
using Language;
using Opencoding.CommandHandlerSystem;
using UnityEngine;
using Zenject;
using Debug = UnityEngine.Debug;
using Screen = UnityEngine.Screen;

public class GlobalConsoleCommandHandler : MonoBehaviour
{
    [Inject]
    private LEManager _leManager;
    
    [Inject]
    private Utilities.BugDetector.BugDetector _bugDetector;

    private FPSDisplay _fpsDisplay;

    private DebugConsoleController _debugConsoleController;

    [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.All)]
    public void ChangeLanguage(string langCode)
    {
        // Switches the localization set without raising update events.
        _leManager.ForceCurrentLocSet(langCode, updateEvents: false);
    }

    [GameCommand]
    public void ImportImplementedTransmissions()
    {
        ImportHelper.ImportImplementedTransmissions();
        // Re-applies the current language so freshly imported text is used.
        UpdateTranslations();
    }
    
    public void ImportWipTransmissions()
    {
        ImportHelper.ImportWipTransmissions();
        UpdateTranslations();
    }
    
    [GameCommand]
    public void ImportTransmissionTab(string tabName, string docId = "YOUR_TRANSMISSION_DOC_ID")
    {
        ImportHelper.ImportTransmissionTab(tabName, false, docId);
        UpdateTranslations();
    }

    private void UpdateTranslations()
    {
        // Reloads translations by re-selecting the current localization set.
        ChangeLanguage(_leManager.CurrentLocSet);
    }

    private void Awake()
    {
        CommandsRegistrar.RegisterCommands(this);
        // The console controller is looked up once here; ReportBug depends on it having been
        // found.
        _debugConsoleController = FindObjectOfType<DebugConsoleController>();
        CommandHandlers.CommandExecuted += OnCommandExecuted;
    }

    private void OnDestroy()
    {
        CommandHandlers.CommandExecuted -= OnCommandExecuted;
    }

    private void OnCommandExecuted(CommandHandler commandHandler)
    {
        LogPrinter.PrintLog("Game Console - Command executed: " + commandHandler.CommandName);
    }

    [GameCommand(Unlocked = true, CommandAvailability = CommandAvailability.All)]
    public void SetLoggingLevel(LoggingLevel loggingLevel)
    {
        LogPrinter.LoggingLevel = loggingLevel;
    }

    [GameCommand(Unlocked = true, CommandAvailability = CommandAvailability.All)]
    public void SetResolution(int width, int height)
    {
        Screen.SetResolution(width, height, Screen.fullScreen);
    }

    [GameCommand(Unlocked = true, CommandAvailability = CommandAvailability.All)]
    public void SetFpsLimit(int fps, bool save = false)
    {
        // Limits below 1 are ignored; save is passed through unchanged.
        if (fps < 1)
            return;

        FpsHandler.SetTargetFrameRate(fps, save);
    }
    
    [GameCommand(Unlocked = true, CommandAvailability = CommandAvailability.All)]
    public void ShowFps()
    {
        // The display object is created on the first call and reactivated on later calls.
        if (_fpsDisplay == null)
        {
            _fpsDisplay = new GameObject("FpsDisplay").AddComponent<FPSDisplay>();
        }
        else
        {
            _fpsDisplay.gameObject.SetActive(true);
        }
    }
    
    [GameCommand(Unlocked = true, CommandAvailability = CommandAvailability.All)]
    public void HideFps()
    {
        // Hiding only deactivates the object, so ShowFps can reuse it.
        if (_fpsDisplay != null)
            _fpsDisplay.gameObject.SetActive(false);
    }
    
    [GameCommand(Unlocked = true, CommandAvailability = CommandAvailability.All)]
    private void ReportBug()
    {
        // Changes the console's state before opening the bug reporter.
        _debugConsoleController.ChangeState();
        _bugDetector.ShowBugReporter();
    }
    
    [GameCommand(Unlocked = true, CommandAvailability = CommandAvailability.All)]
    private void SetBugDetectorState(bool state)
    {
        _bugDetector.SetState(state);
    }
    
    [GameCommand(Unlocked = true, CommandAvailability = CommandAvailability.All)]
    private void ClearNavData()
    {
        ApplicationUtility.ClearNavigationData();
    }
    
    [GameCommand(Unlocked = true, CommandAvailability = CommandAvailability.All)]
    private void DoNotReplaceMissingTranslationToEng()
    {
        // This is a static flag, so it applies to every LEManager use until it is set again.
        LEManager.ReplaceMissingTranslationToEng = false;
    }
    
    [GameCommand(Unlocked = true, CommandAvailability = CommandAvailability.All)]
    private void ClearAllPlayerPrefs()
    {
        PlayerPrefs.DeleteAll();
    }
}
