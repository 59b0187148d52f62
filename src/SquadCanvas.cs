/*
 * Runs the squad tab panel. It creates one label per squad, registers each label with
 * SquadLabelsManager, and keeps a "squads/max" count text current. Inject subscribes to the
 * controller's grouping and max-count events. Start wires the tab click, the info panels, the
 * close button and the static spawn and remove events, fills the existing labels and closes the
 * panel. Start reads _squadsController, so it depends on Inject having run first. OnDestroy
 * removes the squad event subscriptions.
 */
using Controllers;
using Expedition;
using GameInput;
using Gameplay.Signals;
using Gameplay.Units;
using Gameplay.Units.Cursors;
using ScriptableObjectScripts.UI;
using UI;
using UI.InfoPanels.NestedUIElements;
using UI.TabSystem;
using UITools;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using Zenject;

public class SquadCanvas : HiddenUIObject
{
    /// <summary>
    /// FormerlySerializedAs keeps data saved under the old field name peoplePanelSettings.
    /// </summary>
    [FormerlySerializedAs("peoplePanelSettings")]
    [SerializeField]
    private SquadPanelData peoplePanelData;

    [SerializeField]
    private TabElements squadTab;

    [SerializeField]
    private TMPro.TextMeshProUGUI squadsCount;

    [SerializeField]
    private UnityEngine.UI.Button closeSquadPanelBtn;

    [SerializeField]
    private CreateSquadPanel createSquad;

    [SerializeField]
    private SquadPanelAnimator squadPanelAnimator;

    [Inject]
    private BuildingsController _buildingsController;

    [Inject]
    private SquadLabelsManager _labelsManager;

    [Inject]
    private KeyboardControllersManager _keyboardControllersManager;

    [Inject]
    private SignalBus _signalBus;

    [Inject]
    private ExpeditionGridController _gridController;

    private SquadsController _squadsController;

    /// <summary>
    /// While set, grouping events no longer open or close the tab; it is driven by BlockInteraction
    /// and UnblockInteraction and reset in Inject.
    /// </summary>
    private bool _isInteractionBlocked;

    public TabElements SquadTab => squadTab;

    [Inject]
    public virtual void Inject(SquadsController squadsController)
    {
        _squadsController = squadsController;
        _squadsController.OnSquadsGroup += ChangeSquadTabState;
        _squadsController.OnMaxSquadCountChange += HandleMaxSquadCountChange;
        // Called directly once, so the count text is filled before any max-count change event
        // fires.
        HandleMaxSquadCountChange(_squadsController.MaxSquadToCreateCount);
        _isInteractionBlocked = false;
    }

    private void Start()
    {
        squadTab.Init(null);
        squadTab.InteractableButton.EventTriggerComponent.OnPointerClickAction += OnClickSquadTab;
        // Checked through Unity's bool conversion; when a controller exists, showing any info
        // panel closes the squad panel.
        if ((bool)InfoPanelController.Instance)
        {
            InfoPanelController.Instance.OnShowPanel += HideSquadPanel;
        }
        InitializeView();
        closeSquadPanelBtn.onClick.AddListener(HideSquadPanel);
        // These events are static on SquadsController, so they are subscribed by type rather than
        // through the injected instance.
        SquadsController.OnNewSquadSpawned += OnNewSquadSpawnedHandle;
        SquadsController.OnSquadRemoved += OnSquadRemovedHandle;
        // The panel always starts closed, whatever state the tab had.
        HideSquadPanel();
    }

    private void HideSquadPanel()
    {
        squadTab.ChangePanelState(false);
    }

    public override void BlockInteraction()
    {
        base.BlockInteraction();
        _isInteractionBlocked = true;
    }

    public override void UnblockInteraction()
    {
        base.UnblockInteraction();
        _isInteractionBlocked = false;
    }
    /// <summary>
    /// Clicking closes all info panels first. When the tab panel is open, the show animation plays;
    /// otherwise, with exactly one squad selected, that squad's info panel opens. The cursor then
    /// returns to the default unless a SquadCursor is active.
    /// </summary>
    private void OnClickSquadTab(PointerEventData eventData)
    {
        InfoPanelController.Instance.HideAllPanels();
        if (squadTab.PanelState)
        {
            squadPanelAnimator.MakeShowAnim();
        }
        else if (SquadsController.SelectedSquadsCount == 1)
        {
            _squadsController.ShowSquadInfoPanel(_squadsController.SelectedSquads[0]);
        }
        if (!(CursorsManager.CurrentCursor is SquadCursor))
        {
            CursorsManager.SelectDefaultCursor();
        }
    }

    private void ChangeSquadTabState(bool newState)
    {
        if (_isInteractionBlocked)
        {
            return;
        }
        // Opening the tab closes all info panels first; closing leaves them as they are.
        if (newState)
        {
            InfoPanelController.Instance.HideAllPanels();
        }
        SquadTab.ChangePanelState(newState);
    }

    private void OnNewSquadSpawnedHandle(Group squad)
    {
        SpawnNewSquadLabel(squad);
    }

    /// <summary>
    /// The count is refreshed here because RemoveSquadLabel does not update it, while
    /// SpawnNewSquadLabel does.
    /// </summary>
    private void OnSquadRemovedHandle(Group squad)
    {
        RemoveSquadLabel(squad);
        UpdateSquadCountText();
    }

    private void InitializeView()
    {
        FillSquadContainer();
        // With no main headquarters yet, the create-squad module opens on the main headquarters
        // once HqLoadedSignal arrives.
        if (!_buildingsController.IsMainHeadquarterExists)
        {
            _signalBus.Subscribe<HqLoadedSignal>(SpawnNewSquadInHq);
        }
    }

    private void SpawnNewSquadInHq(HqLoadedSignal signal)
    {
        createSquad.ShowModuleWithStructure(BuildingsController.MainHeadquarter);
    }

    private void FillSquadContainer()
    {
        // Creates labels for squads that exist before the spawn event is subscribed, at indices 0
        // to AllSquadCount minus 1.
        for (int i = 0; i < SquadsController.AllSquadCount; i++)
        {
            Group squad = _squadsController.GetSquadByIdx(i);
            SpawnNewSquadLabel(squad);
        }
    }

    private void SpawnNewSquadLabel(Group squad)
    {
        UI.SquadLabel squadLabel = Object.Instantiate(peoplePanelData.LabelPrefab, squadTab.Container);
        squadLabel.Init(squad, _keyboardControllersManager, _squadsController, _gridController);
        // Registering lets the manager number the emblems and follow selection.
        _labelsManager.Register(squadLabel);
        UpdateSquadCountText();
    }

    private void RemoveSquadLabel(Group squad)
    {
        UI.SquadLabel label = _labelsManager.GetLabel(squad);
        // The label is unregistered and unsubscribed before its GameObject is destroyed.
        _labelsManager.Unregister(label);
        label.Unsubscribe();
        Object.Destroy(label.gameObject);
    }

    private void HandleMaxSquadCountChange(int maxCount)
    {
        UpdateSquadCountText();
    }

    private void UpdateSquadCountText()
    {
        // For example, 3 squads with a maximum of 5 reads "3/5"; the maximum is always read from
        // the controller, not from the event argument.
        squadsCount.text = SquadsController.AllSquadCount + "/" + _squadsController.MaxSquadToCreateCount;
    }

    private void OnDestroy()
    {
        SquadsController.OnNewSquadSpawned -= OnNewSquadSpawnedHandle;
        SquadsController.OnSquadRemoved -= OnSquadRemovedHandle;
        _squadsController.OnSquadsGroup -= ChangeSquadTabState;
        _squadsController.OnMaxSquadCountChange -= HandleMaxSquadCountChange;
    }
}
