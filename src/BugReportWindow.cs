/*
 * A bug-report panel that sends the player's title and description, the log file, an optional
 * screenshot and the last-played save files to the error reporter. Outside the editor, Start
 * checks whether the previous session closed correctly and, if not, auto-sends its log as a crash
 * report. Show records an optional exception stack trace, which routes the report to the
 * exceptions Asana project, then captures a screenshot before opening the canvas. SendReport sizes
 * the attachments against MaxRequestSize, reads the save texts and starts map-data loading on a
 * worker task; RunSendingReport polls each frame until every text is ready, then builds and sends
 * the report off the main thread and shows the result.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using GameOpsReporter;
using GameOpsReporter.DTO;
using Language;
using ModestTree;
using TMPro;
using UI.EscMenu;
using UnityEngine;
using UnityEngine.UI;
using Utilities;
using Debug = UnityEngine.Debug;

public class BugReportWindow : MenuPanel
{
    [SerializeField] private Button sendBtn;
    [SerializeField] private TMP_InputField titleInputField;
    [SerializeField] private TMP_InputField descriptionField;
    [SerializeField] private RawImage screenshotPreview;
    [SerializeField] private TextMeshProUGUI resultTxt;
    [SerializeField] private TextMeshProUGUI resultErrorTxt;
    [SerializeField] private GameObject progressObject;
    [SerializeField] private Button closeBtn;
    [SerializeField] private GameObject errorInfoLabel;

    private Texture2D _screenshot;
    private string _logPath;
    private string _prevLogPath;
    private string _logText;
    private string _saveText;
    private bool _saveAssigned;
    private bool _finishedLoadingMapDataFiles;
    private string _saveInfoText;

    /// <summary>
    /// Set as the Asana project id by Show whenever it receives a non-empty stack trace.
    /// </summary>
    private const string ExceptionsAsanaProjectId = "ASANA_PROJECT_ID_PLACEHOLDER";

    /// <summary>
    /// Limit on the summed sizes of log, screenshot and save files; when the total would reach it,
    /// the save attachments are dropped but the log and screenshot are still sent.
    /// </summary>
    private const long MaxRequestSize = 40_000_000; // 40 MB
    /// <summary>
    /// Filled by LoadMapDataFiles on a worker thread, keyed by file name, and read by
    /// BuildBugReport only after _finishedLoadingMapDataFiles turns true.
    /// </summary>
    private readonly Dictionary<string, string> _mapDataFiles = new Dictionary<string, string>();
    private readonly WaitForEndOfFrame _waitForEndOfFrame = new WaitForEndOfFrame();
    private string _asanaProjectId;
    private Canvas _canvas;
    private string _lastExceptionStackTrace;
    private string _titlePrefix = "";
    private string _screenshotPath;

    public event System.Action OnBugReportSendCompletely;

    protected override void Awake()
    {
        // Visibility is switched through the canvas instead of deactivating the GameObject, so
        // coroutines started on this component keep running while the panel is hidden.
        _canvas = GetComponent<Canvas>();
        _canvas.enabled = false;
    }

    protected override void Start()
    {
        base.Start();

        _logPath = LogHelper.GetLogPath();
        _prevLogPath = LogHelper.GetPrevLogPath();

        sendBtn.onClick.AddListener(SendReportManually);
        closeBtn.onClick.AddListener(Hide);

        Assert.IsNotNull(titleInputField);
        Assert.IsNotNull(descriptionField);
        Assert.IsNotNull(resultTxt);
        Assert.IsNotNull(progressObject);

        Hide();

        if (ApplicationUtility.IsEditor)
        {
            // do not run on Unity editor
            return;
        }

        // The crash check must run before ResetAppClosingState below, which resets the state for
        // the next launch; the crash report uses the previous session's log and no screenshot.
        if (ApplicationUtility.IsAppWasClosedCorrectly == false)
        {
            Debug.LogWarning("The app was closed not correctly!");
            StartCoroutine(
                SendReport(_prevLogPath, "Crash auto report", string.Empty, false)
            );
        }

        ApplicationUtility.ResetAppClosingState();
    }

    public void Hide()
    {
        ResetInputFields();

        _canvas.enabled = false;
        HideErrorInfoLabel();

        // Cleared after invoking, so a second Hide does not fire the same callback again.
        _onCloseCallback?.Invoke();
        _onCloseCallback = null;

        if (string.IsNullOrEmpty(_asanaProjectId) == false)
        {
            ResetAsanaProjectToDefault();
        }

        HandleResetExceptionStackTrace();
    }

    public override void ShowPanel(System.Action onCloseCallback)
    {
        base.ShowPanel(onCloseCallback);

        _canvas.enabled = true;
        // Focus is given at the end of the frame, after the canvas has just been enabled.
        StartCoroutine(SelectTitleInputField());

        resultTxt.text = string.Empty;
        resultErrorTxt.text = string.Empty;
        _onCloseCallback = onCloseCallback;
    }

    private void SendReportManually()
    {
        // The send button stays disabled until HideLoadingUI, so repeated clicks cannot start a
        // second send while one is running.
        ShowLoadingUI();

        StartCoroutine(RunSendingCoroutine());
    }

    public IEnumerator RunSendingCoroutine()
    {
        yield return SendReport(_logPath, GetTitle(), GetDescription(), true);
    }

    private string GetDescription()
    {
        // The description starts with the central tile and zoom, then latitude and longitude, then
        // the player's text, then whether a save was marked to load.
        var gps = $"{MapEssentials.Map.GeoCoordinate.Latitude.Lat} {MapEssentials.Map.GeoCoordinate.Longitude.Lon}";
        return
            $"Central tile: {SaveHandler.Coordinates.x} {SaveHandler.Coordinates.y} {MapEssentials.Map.Coordinate.Zoom}{System.Environment.NewLine}"
            + $"Lat Lon: {gps}{System.Environment.NewLine}"
            + descriptionField.text + System.Environment.NewLine
            + $"Load from save: {SaveHandler.MarkedToLoadSave}";
    }

    private string GetTitle()
    {
        return _titlePrefix + titleInputField.text;
    }

    private IEnumerator SendReport(string logPath, string title, string description, bool sendScreenShot)
    {
        long requestSize = 0;
        // FileInfo.Length throws if the file is missing, so the log file must exist when a report
        // is sent.
        requestSize += new System.IO.FileInfo(logPath).Length;

        // Task.Run(...).Result blocks the main thread until the whole log has been read.
        _logText = Task.Run(() => AsyncUtilities.ReadTextAsync(logPath)).Result;

        if (sendScreenShot)
        {
            // _screenshotPath is only set by TakeLoadScreenshot, so a report with a screenshot
            // needs Show to have run first.
            requestSize += new System.IO.FileInfo(_screenshotPath).Length;
        }

        _saveAssigned = false;
        // A null directory becomes an empty string, for which Directory.Exists returns false, so
        // the save block is skipped.
        if (System.IO.Directory.Exists(SaveHandler.GetLastPlayedMapDirectory() ?? ""))
        {
            long saveSize = 0;
            var lastPlayedSavePath = SaveHandler.GetSaveFilePath(SaveHandler.LastMapPlayed) + ".json";
            var lastPlayedSaveInfoPath = SaveHandler.GetSaveInfoPath(SaveHandler.GetLastPlayedMapDirectory()) + ".json";
            var fileExist = System.IO.File.Exists(lastPlayedSavePath);
            var saveInfoExist = System.IO.File.Exists(lastPlayedSaveInfoPath);
            if (fileExist)
            {
                saveSize += new System.IO.FileInfo(lastPlayedSavePath).Length;
            }
            if (saveInfoExist)
            {
                saveSize += new System.IO.FileInfo(lastPlayedSaveInfoPath).Length;
            }

            var mapDataDir = SaveHandler.GetMapDataDirectory(SaveHandler.LastMapPlayed);
            var mapDataFilePaths = new string[] {};
            if (System.IO.Directory.Exists(mapDataDir))
            {
                mapDataFilePaths = System.IO.Directory.GetFiles(mapDataDir, "*.json");
                foreach (var mapDataFilePath in mapDataFilePaths)
                {
                    saveSize += new System.IO.FileInfo(mapDataFilePath).Length;
                }
            }

            // Example: log 5 MB plus screenshot 2 MB plus saves 30 MB gives 37 MB, below 40 MB, so
            // saves are attached; with 33 MB of saves the sum is exactly 40,000,000 and nothing
            // from the save is attached.
            if (requestSize + saveSize < MaxRequestSize)
            {
                _saveAssigned = true;
                _saveText = fileExist
                    ? Task.Run(() => AsyncUtilities.ReadTextAsync(lastPlayedSavePath)).Result
                    : string.Empty;
                _saveInfoText = saveInfoExist
                    ? Task.Run(() => AsyncUtilities.ReadTextAsync(lastPlayedSaveInfoPath)).Result
                    : string.Empty;

                _finishedLoadingMapDataFiles = false;
                // Not awaited; RunSendingReport waits on _finishedLoadingMapDataFiles, which is
                // reset first so a true value from an earlier report cannot let sending start
                // early.
                Task.Run(() => LoadMapDataFiles(mapDataFilePaths));
            }
        }

        yield return RunSendingReport(title, description, sendScreenShot);
    }

    private async Task LoadMapDataFiles(string[] mapDataFilePaths)
    {
        // Cleared on every call so files from an earlier report are not attached again.
        _mapDataFiles.Clear();
        _finishedLoadingMapDataFiles = false;
        foreach (var mapDataFilePath in mapDataFilePaths)
        {
            var readTask = AsyncUtilities.ReadTextAsync(mapDataFilePath);
            await readTask;
            // Dictionary.Add throws on a duplicate key; names taken from a single directory
            // listing are unique.
            _mapDataFiles.Add(System.IO.Path.GetFileName(mapDataFilePath), readTask.Result);
        }

        _finishedLoadingMapDataFiles = true;
    }

    private IEnumerator SelectTitleInputField()
    {
        yield return _waitForEndOfFrame;
        titleInputField.ActivateInputField();
    }

    private IEnumerator RunSendingReport(string titleText, string description, bool sendScreenshot)
    {
        // Waits while the log is unread, or, when save files are attached, while any save text is
        // missing or map data is still loading.
        while (_logText == null || (_saveAssigned && (_saveText == null || _saveInfoText == null || !_finishedLoadingMapDataFiles)))
        {
            yield return null;
        }

        var errorReport = BuildBugReport(titleText, _logText, description, sendScreenshot, _saveText);

        // Send runs on the thread pool while the coroutine checks each frame whether it has
        // completed.
        var sendReportTask = Task.Run(errorReport.Send);
        yield return new WaitUntil(() => sendReportTask.IsCompleted);

        while (errorReport.State == ReportState.InProgress)
        {
            // it may be needed wait some additional time
            // because task may be finished, but report state may be in progress
            yield return null;
        }

        HideLoadingUI();
        HandleResult(errorReport.Result);
        // Fields are cleared on both outcomes, so a failed report must be typed again.
        ResetInputFields();
    }

    private void HideLoadingUI()
    {
        if (progressObject.activeSelf == false)
        {
            return;
        }

        sendBtn.interactable = true;
        progressObject.SetActive(false);
    }

    private void ShowLoadingUI()
    {
        sendBtn.interactable = false;
        progressObject.SetActive(true);
    }

    private void HandleResult(HttpResult result)
    {
        // On success the event fires and the panel hides; on failure it stays open and shows the
        // status and message.
        if (result.status == HttpStatus.Ok)
        {
            resultTxt.text = TranslationHelper.OkMsgText;
            resultTxt.color = Color.green;
            OnBugReportSendCompletely?.Invoke();
            Hide();
        }
        else
        {
            resultTxt.text = Language.LEManager.Get("StaticTranslate.Error");
            resultTxt.color = Color.red;
            resultErrorTxt.text = $"{result.status}: {result.message}";
        }
    }

    private void ResetInputFields()
    {
        titleInputField.text = string.Empty;
        descriptionField.text = string.Empty;
    }

    private ErrorReport BuildBugReport(string titleText, string logs, string description, bool sendScreenshot, string saveText)
    {
        var builder = new ErrorReport.Builder();

        // The stack trace given to Show is appended to the description here and cleared further
        // down.
        if (CausedByException)
        {
            description += System.Environment.NewLine + _lastExceptionStackTrace;
        }

        // Suffixes are appended in this order: version, "+" when cheats are on, the save-loading
        // marker, then " + SAVE".
        var title = titleText + " v" + Application.version;
        if (VersionText.CheatsEnabled)
        {
            title += "+";
        }

        if (!string.IsNullOrEmpty(SaveHandler.LoadSaveExceptionStackTrace))
        {
            title += " EXCEPTION WHILE SAVE LOADING";
            description += System.Environment.NewLine
                + $"EXCEPTION WHILE SAVE LOADING:{System.Environment.NewLine}{SaveHandler.LoadSaveExceptionStackTrace}";
        }

        if (_saveAssigned)
        {
            title += " + SAVE";
        }

        builder.SetTitle(title)
            .SetDescription(description)
            .AttachFile("logs.txt", logs);

        if (_saveAssigned)
        {
            // Save attachments get the fixed names data.json and info.json, while map data files
            // keep their own file names.
            builder.AttachFile("data.json", saveText);
            builder.AttachFile("info.json", _saveInfoText);
            foreach (var item in _mapDataFiles)
            {
                builder.AttachFile(item.Key, item.Value);
            }
        }

        if (sendScreenshot)
        {
            builder.SetScreenshoot(_screenshot);
        }

        if (string.IsNullOrEmpty(_asanaProjectId) == false)
        {
            // Asana routing applies only when a project id is set; the workspace comes from this
            // resource, and if it is missing the exception leaves the coroutine before the report
            // is sent.
            var configFile = Resources.Load<TextAsset>("ERROR_REPORTER_CONFIG");
            if (configFile == null)
            {
                throw new System.Exception("Unable to load config file: ERROR_REPORTER_CONFIG");
            }

            var asanaIDs = JsonUtility.FromJson<AsanaID>(configFile.text);
            builder.SetAsanaIDs(asanaIDs.workspace, _asanaProjectId, null);

            // The id is used for this one report only, so later reports go to the default project.
            ResetAsanaProjectToDefault();
        }

        HandleResetExceptionStackTrace();

        builder.AddDefaultUserData();

        return builder.Build();
    }

    private void ResetAsanaProjectToDefault()
    {
        SetAsanaProjectId(null);
    }

    private IEnumerator TakeLoadScreenshot()
    {
        _screenshotPath = ScreenshotUtilites.TakeSnapshot();

        // Polls each frame until the snapshot file exists; a zero-length file leaves the earlier
        // _screenshot and preview in place.
        while (!System.IO.File.Exists(_screenshotPath))
        {
            yield return null;
        }

        if (new System.IO.FileInfo(_screenshotPath).Length <= 0)
        {
            yield break;
        }

        _screenshot = ScreenshotUtilites.LoadScreenShot(_screenshotPath);
        screenshotPreview.texture = _screenshot;
    }

    public void Show(System.Action onCloseCallback, string stackTrace)
    {
        gameObject.SetActive(true);
        SetLastExceptionStackTrace(stackTrace);

        // The error info label is shown only when a non-empty stack trace was passed.
        errorInfoLabel.SetActive(CausedByException);

        if (CausedByException)
        {
            SetAsanaProjectId(ExceptionsAsanaProjectId);
        }

        RunShowCoroutine(onCloseCallback);
    }

    public void RunShowCoroutine(System.Action onCloseCallback)
    {
        StartCoroutine(ShowCoroutine(onCloseCallback));
    }

    public IEnumerator ShowCoroutine(System.Action onCloseCallback)
    {
        // The snapshot is requested after the current frame has finished rendering.
        yield return _waitForEndOfFrame;
        yield return TakeLoadScreenshot();

        // The canvas is enabled only after the screenshot has loaded, so the snapshot is taken
        // while this panel's canvas is still disabled.
        ShowPanel(onCloseCallback);
    }

    private void SetAsanaProjectId(string projectId)
    {
        _asanaProjectId = projectId;
    }

    private void HideErrorInfoLabel()
    {
        errorInfoLabel.SetActive(false);
    }

    /// <summary>
    /// The prefix stays on every later title until this is called again, for example with no
    /// argument to clear it.
    /// </summary>
    public void SetPrefixInTitle(string prefix = "")
    {
        _titlePrefix = prefix;
    }

    private void HandleResetExceptionStackTrace()
    {
        if (CausedByException)
        {
            SetLastExceptionStackTrace(null);
        }
    }

    public void SetLastExceptionStackTrace(string stackTrace)
    {
        _lastExceptionStackTrace = stackTrace;
    }

    /// <summary>
    /// True for any non-empty trace, which also switches the report to the exceptions project and
    /// shows the error label.
    /// </summary>
    private bool CausedByException => string.IsNullOrEmpty(_lastExceptionStackTrace) == false;
}
