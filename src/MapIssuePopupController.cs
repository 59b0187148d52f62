/*
 * Shows a yes/no popup after map generation while no main headquarters exists, and coordinates it
 * with the HQ-placing cursor, the escape menu and the issue report window. The injected Construct
 * subscribes to all of these, and Start wires the buttons and hides the object. canShow turns
 * false when the first HQ is adapted, a report is sent or No is pressed, after which Show stops
 * activating the popup. Dispose removes the subscriptions.
 */
using Controllers;
using Gameplay.Signals;
using MapEssentials;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class MapIssuePopupController : MonoBehaviour
{
    [SerializeField] private Button yesBtn;
    [SerializeField] private Button noBtn;
    [Inject] private BuildingsController _buildingsController;
    
    private SignalBus _signalBus;
    private Map _map;
    private HqSetterController _hqSetterController;
    private MapIssueReportWindow _mapIssueReportWindow;
    private EscMenuCanvas _escapeMenu;
    private Canvas _canvas;
    /// <summary>
    /// Gates whether Show may activate the popup, and whether Hide touches the cursor.
    /// </summary>
    private bool canShow = true;

    private void Awake()
    {
        _canvas = GetComponent<Canvas>();
    }

    private void Start()
    {
        InitPopupOptions();
        // Hidden until map generation or another event calls Show.
        gameObject.SetActive(false);
    }

    [Inject]
    public void Construct(SignalBus signalBus, Map map, HqSetterController hqSetterController,
        MapIssueReportWindow mapIssueReportWindow, EscMenuCanvas escMenuCanvas)
    {
        _signalBus = signalBus;
        _signalBus.Subscribe<FirstHqAdaptedSignal>(OnHQAdapted);
        _map = map;
        _map.OnGenerated += OnGenerated;
        _hqSetterController = hqSetterController;
        _hqSetterController.SelectionCanceled += OnSelectionCanceled;
        _mapIssueReportWindow = mapIssueReportWindow;
        _mapIssueReportWindow.ReportSend += OnReportSend;
        _escapeMenu = escMenuCanvas;
        _escapeMenu.Shown += OnEscapeMenuShown;
        _escapeMenu.Hidden += OnEscapeMenuHidden;
    }

    private void OnReportSend()
    {
        // No and report-sent share this path: show permanently off, events unsubscribed, canvas
        // and object disabled.
        canShow = false;
        Dispose();
        _canvas.enabled = canShow;
        gameObject.SetActive(canShow);
    }

    private void OnEscapeMenuHidden()
    {
        if(canShow == false)
            return;
        
        Show();
    }

    private void OnEscapeMenuShown()
    {
        // Opening the escape menu also closes an open report window, and the popup hides along
        // with it.
        if (_mapIssueReportWindow.IsActive)
        {
            _mapIssueReportWindow.HidePanel();
        }

        Hide();
    }

    private void OnSelectionCanceled()
    {
        // A cancelled HQ selection reopens the popup unless the report window is open.
        if (_mapIssueReportWindow.IsActive)
            return;
        Show();
    }

    private void OnHQAdapted()
    {
        canShow = false;
        Hide();
    }

    private void OnGenerated(Map obj)
    {
        // When an HQ already exists the popup is never needed, so every subscription is dropped.
        if (_buildingsController.IsMainHeadquarterExists)
        {
            Dispose();
            return;
        }

        Show();
    }

    private void InitPopupOptions()
    {
        yesBtn.onClick.AddListener(OnYesSelected);
        noBtn.onClick.AddListener(OnNoSelected);
    }

    private void OnNoSelected()
    {
        OnReportSend();
    }

    private void OnYesSelected()
    {
        // Show is handed to the report window as a callback, and the popup hides meanwhile.
        _mapIssueReportWindow.StartShowCoroutine(Show);
        Hide();
    }

    private void Show()
    {
        if (canShow)
        {
            gameObject.SetActive(true);
        }

        // The cursor is enabled even when canShow keeps the popup hidden.
        _hqSetterController.EnableAdaptHqCursor();
    }

    private void Hide()
    {
        gameObject.SetActive(false);
        
        // Once canShow is false, the cursor is left as it is.
        if(canShow == false)
            return;
        
        _hqSetterController.DisableAdaptHqCursor();
    }

    private void Dispose()
    {
        // Null checks let Dispose run before Construct or repeatedly, as it does from several
        // paths.
        if (_map != null)
            _map.OnGenerated -= OnGenerated;
        if (_signalBus != null)
            _signalBus.TryUnsubscribe<FirstHqAdaptedSignal>(OnHQAdapted);
        if (_hqSetterController != null)
            _hqSetterController.SelectionCanceled -= OnSelectionCanceled;
        if (_escapeMenu != null)
        {
            _escapeMenu.Shown -= OnEscapeMenuShown;
            _escapeMenu.Hidden -= OnEscapeMenuHidden;
        }

        if (_mapIssueReportWindow != null)
        {
            _mapIssueReportWindow.ReportSend -= OnReportSend;
        }
    }

    private void OnDestroy()
    {
        Dispose();
    }
}
