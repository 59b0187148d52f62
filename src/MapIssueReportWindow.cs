/*
 * Runs the map-issue report window. It screenshots the view, shows issue toggles plus a free-text
 * field, and on send posts an error report and an analytics event, then offers to open the map
 * editor. Toggle state arrives through ToggleValueChangeCallback children collected in Awake,
 * which keep activeToggles up to date. Send and SendAnalytics pair _toggles with issuesTexts by
 * index, so the child order must match that array. ShowCoroutine hides the main panel, yields
 * once, captures the screenshot and only then shows the panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using DecisionPopup;
using UI;
using GameInput;
using GameOpsReporter;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Utilities;
using Zenject;
using ZenjectExtensions.Installers;
using TMPro;
using Controllers;
using MapEditor;
using UI.EscMenu;

public class MapIssueReportWindow : MenuPanel
{
    [SerializeField] private ToggleGroup toggleGroup;
    [SerializeField] private Toggle otherToggle;
    [SerializeField] private TMP_InputField otherInputField;
    [SerializeField] private Button sendButton;
    [SerializeField] private Transform mainPanel;
    [SerializeField] private Transform startEditorPopup;
    [SerializeField] private Button startBtn;
    [SerializeField] private Button cancelBtn;
    [SerializeField] private TextMeshProUGUI inputFieldWarning;

    /// <summary>
    /// Holds the toggles reported as on by the child callbacks, each listed once.
    /// </summary>
    private List<Toggle> activeToggles = new List<Toggle>();

    /// <summary>
    /// Wyslanie raportu kliknieta w przycisk send.
    /// </summary>
    public event Action ReportSend;
    public bool IsActive { get; private set; }

    /// <summary>
    /// Reused for every analytics send. SendAnalytics clears and refills it, so the placeholder
    /// keys set in Awake are never sent.
    /// </summary>
    private Dictionary<string, object> _mapIssuesParams = new Dictionary<string, object>();

    /// <summary>
    /// Issue keys, paired by index with _toggles. The report strips "map" from each one, so
    /// "mapWrongBuildings" is written as "- WrongBuildings".
    /// </summary>
    private readonly string[] issuesTexts = new[]
    {
        "mapMissingBuildings",
        "mapWrongBuildings",
        "mapMissingDetails",
        "mapImpassableAreas"
    };

    private BugReportWindow _bugReportWindow;
    private HqSetterController _hqSetterController;
    private EscMenuCanvas _escapeMenu;
    private ToggleValueChangeCallback[] _toggles;
    private const string _sendTitle = "MAP ISSUE";
    
    private const float _showWarningDuration = 2f;
    private WaitForEndOfFrame _waitForEndOfFrame;
    private WaitForSeconds _waitForSeconds;
    private Coroutine _showWarningCorutine;
    
    /// <summary>
    /// Set by TakeAndLoadScreenshot and attached by BuildReport to each report.
    /// </summary>
    private Texture2D _screenshot;
    
    [Inject]
    public void Construct(BugReportWindow bugReportWindow, HqSetterController hqSetterController, EscMenuCanvas escMenuCanvas)
    {
        _bugReportWindow = bugReportWindow;
        _hqSetterController = hqSetterController;
        _escapeMenu = escMenuCanvas;
        // The start-editor popup is hidden when the escape menu opens only because of this
        // subscription, which is made once at injection.
        _escapeMenu.Shown += OnEscapeMenuShown;
    }

    protected override void Awake()
    {
        // Uses the default lookup, so callbacks on inactive children are not collected.
        _toggles = GetComponentsInChildren<ToggleValueChangeCallback>();

        for (int i = 0; i < _toggles.Length; i++)
        {
            _toggles[i].ValueChanged += OnValueChanged;
        }

        _mapIssuesParams = new Dictionary<string, object>()
        {
            { "tile15_x", string.Empty },
            { "tile15_y", string.Empty },
            { "label", "" }
        };

        // Cached so that every warning run reuses one two-second wait.
        _waitForSeconds = new WaitForSeconds(_showWarningDuration);
        
        base.Awake();
    }

    protected override void Start()
    {
        startBtn.onClick.AddListener(StartMapEditor);
        cancelBtn.onClick.AddListener(OnCancel);
        sendButton.onClick.AddListener(OnSendButtonClicked);
        sendButton.interactable = true;

        // The editor popup starts hidden and appears only after a send.
        startEditorPopup.gameObject.SetActive(false);

        base.Start();
    }

    private void OnValueChanged(Toggle toggle, bool change)
    {
        // Membership is checked before adding, so a toggle is never listed twice. Turning off an
        // unlisted toggle changes nothing.
        if (change)
        {
            if (activeToggles.Contains(toggle))
            {
                return;
            }

            activeToggles.Add(toggle);
            return;
        }

        if (activeToggles.Contains(toggle) == false)
        {
            return;
        }

        activeToggles.Remove(toggle);
    }

    private void OnToggleValueChanged(bool change)
    {
        if (change && sendButton.interactable == false)
        {
            sendButton.interactable = true;
        }
        else if (change == false && IsAnyToggleActive() == false && otherToggle.isOn == false)
        {
            sendButton.interactable = false;
        }
    }

    private bool IsAnyToggleActive()
    {
        return activeToggles.Count > 0;
    }

    private void OnSendButtonClicked()
    {
        // An empty free-text field blocks the send whatever toggles are on. Text made only of
        // spaces counts as filled.
        if (CheckCanSend() == false)
        {
            ShowInputFieldWarning();
        }
        else
        {
            Send();
        }
    }

    private bool CheckCanSend()
    {
        if (otherInputField.text == string.Empty)
        {
            return false;
        }
        
        return true;
    }
    
    private void ShowInputFieldWarning()
    {
        // Stopping the running coroutine restarts the two-second timer on repeated clicks, so an
        // earlier run cannot hide the new warning early.
        if (_showWarningCorutine != null)
        {
            StopCoroutine(_showWarningCorutine);
        }

        _showWarningCorutine = StartCoroutine(ShowWarningCorutine());
    }

    private IEnumerator ShowWarningCorutine()
    {
        inputFieldWarning.enabled = true;
        yield return _waitForSeconds;
        inputFieldWarning.enabled = false;
        
        _showWarningCorutine = null;
    }

    private void Send()
    {
        var miRaportBuilder = new StringBuilder();

        // The body holds the saved central tile with the current zoom, then the geographic
        // coordinate, then one line per selected issue, and finally the free text.
        miRaportBuilder.AppendLine($"Central tile: {SaveHandler.Coordinates.x} {SaveHandler.Coordinates.y} {MapEssentials.Map.Coordinate.Zoom}");
        miRaportBuilder.AppendLine($"{MapEssentials.Map.GeoCoordinate.ToString()}");
        for (int i = 0; i < issuesTexts.Length; i++)
        {
            if (activeToggles.Contains(_toggles[i].Toggle))
            {
                miRaportBuilder.AppendLine("- " + issuesTexts[i].Replace("map", ""));
            }
        }

        if (otherToggle.isOn)
        {
            // Produces the line "- Other".
            miRaportBuilder.AppendLine("- " + "mapIssueOther".Replace("mapIssue", ""));
        }

        miRaportBuilder.AppendLine(otherInputField.text);
        SendReport(_sendTitle, miRaportBuilder.ToString());

        // Order of steps: report, then analytics, then closing and showing the editor popup.
        SendAnalytics(otherInputField.text);
        OnSend();
    }

    public void SendReport(string title, string description)
    {
        var _logPath = LogHelper.GetLogPath();
        // Blocks on the thread-pool read, so the caller waits until the whole log text is loaded.
        var logs = Task.Run(() => AsyncUtilities.ReadTextAsync(_logPath)).Result;

        StartCoroutine(RunSendingReport(title, logs, description));
    }

    private IEnumerator RunSendingReport(string titleText, string logs, string description)
    {
        var _report = BuildReport(titleText, logs, description);

        // The send runs on a thread-pool task. The coroutine polls each frame until the task
        // completes, then until the report leaves the Unsent state.
        var task = Task.Run(_report.Send);

        yield return new WaitUntil(() => task.IsCompleted);

        while (_report.State == ReportState.Unsent)
        {
            yield return null;
        }
    }
    
    private ErrorReport BuildReport(string titleText, string logs, string description, bool sendScreenshot = true)
    {
        var builder = new ErrorReport.Builder();
        builder
            .SetTitle(titleText + " v" + Application.version)
            .SetDescription(description);
        
        if (string.IsNullOrEmpty(logs) == false)
        {
            // Logs are attached as logs.txt, and only when not empty.
            builder.AttachFile("logs.txt", logs);    
        }

        if (sendScreenshot == true)
        {
            // Every caller uses the default true, so the latest captured screenshot is attached.
            builder.SetScreenshoot(_screenshot);    
        }
        
        return builder.Build();
    }

    private void SendAnalytics(string label)
    {
        if (_mapIssuesParams.Count > 0)
        {
            _mapIssuesParams.Clear();
        }

        // The payload holds the tile coordinates, a value of 1 under each selected issue's full
        // key, mapIssueOther when that toggle is on, and the free text as label. The Clear above
        // keeps Add from meeting keys left over from an earlier send.
        _mapIssuesParams.Add("tile15_x", MapEssentials.Map.Coordinate.Tx);
        _mapIssuesParams.Add("tile15_y", MapEssentials.Map.Coordinate.Ty);

        for (int i = 0; i < issuesTexts.Length; i++)
        {
            if (activeToggles.Contains(_toggles[i].Toggle))
            {
                _mapIssuesParams.Add(issuesTexts[i], 1);
            }
        }

        if (otherToggle.isOn)
        {
            _mapIssuesParams.Add("mapIssueOther", 1);
        }

        _mapIssuesParams.Add("label", label);

        AnalyticsHandler.Instance.Send("MAP_ISSUE", _mapIssuesParams, false);
    }

    private void OnSend()
    {
        // The window closes and the editor popup appears, and ReportSend listeners are notified
        // last.
        CloseWindow();
        startEditorPopup.gameObject.SetActive(true);

        ReportSend?.Invoke();
    }

    private void ClearSelectedToggles()
    {
        if (activeToggles.Count > 0)
        {
            // Walking backwards keeps indices valid if turning a toggle off removes it from this
            // list through OnValueChanged. The Clear below empties the list either way.
            for (int i = activeToggles.Count - 1; i >= 0; i--)
            {
                activeToggles[i].isOn = false;
            }

            activeToggles.Clear();
        }

        if (otherToggle.isOn)
        {
            otherToggle.isOn = false;
        }

        // Clears the text without raising the field's change events.
        otherInputField.SetTextWithoutNotify(string.Empty);
    }

    private void OnCancel()
    {
        startEditorPopup.gameObject.SetActive(false);
        // Hides the popup, then calls EnableAdaptHqCursor on the HQ setter controller.
        _hqSetterController.EnableAdaptHqCursor();
    }

    private void StartMapEditor()
    {
        // The editor opens on the saved central tile, given as "x y" text, before the scene
        // manager goes to the menu.
        var center = $"{SaveHandler.Coordinates.x} {SaveHandler.Coordinates.y}";
        MapEditorController.Instance.Open(center);
        ScenesManager.GoToMenu(true);
    }

    public void StartShowCoroutine(Action onCloseCallback)
    {
        StartCoroutine(ShowCoroutine(onCloseCallback));
    }

    public IEnumerator ShowCoroutine(Action onCloseCallback)
    {
        SetActiveState(false);

        yield return _waitForEndOfFrame;
        
        yield return TakeAndLoadScreenshot();

        ShowPanel(onCloseCallback);
    }

    private IEnumerator TakeAndLoadScreenshot()
    {
        var path = ScreenshotUtilites.TakeSnapshot();
        // Polls once per frame until the snapshot file exists on disk, then loads it as a texture.
        while (File.Exists(path) == false)
        {
            yield return null;
        }
        
        _screenshot = ScreenshotUtilites.LoadScreenShot(path);
    }

    public override void ShowPanel(Action onCloseCallback)
    {
        IsActive = true;
        base.ShowPanel(onCloseCallback);
    }
    
    public override void HidePanel()
    {
        // Hiding always clears the selections and the free text, so the next showing starts empty.
        ClearSelectedToggles();
        IsActive = false;
        base.HidePanel();
    }

    /// <summary>
    /// Only the main panel is toggled here; the window's own object stays active, so its coroutines
    /// keep running while the panel is hidden.
    /// </summary>
    protected override void SetActiveState(bool active)
    {
        mainPanel.gameObject.SetActive(active);
    }

    private void OnEscapeMenuShown()
    {
        if (startEditorPopup.gameObject.activeSelf)
        {
            startEditorPopup.gameObject.SetActive(false);
        }
    }
}
