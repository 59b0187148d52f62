/*
 * Keeps a list of mission panels spawned under one parent transform, and slides that parent
 * between its starting position and a hidden position. SpawnNewMissionPanel adds panels, and a
 * panel is removed when it reports no objective left. Each add or removal raises OnMissionsUpdated
 * with the new count. When the saved-events loader reports an objective as completed, it is marked
 * on every panel whose mission holds it. A RefreshMissionPanelSignal on the signal bus refreshes
 * the panel whose mission id matches.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using EventsSystem;
using EventsSystem.Missions;
using EventsSystem.Objectives;
using JetBrains.Annotations;
using Serialization.SaveLoaders;
using UI;
using UI.Effects;
using UI.Missions;
using UI.Missions.Signals;
using UITools;
using UnityEngine;
using UnityEngine.Serialization;
using Zenject;
using Debug = UnityEngine.Debug;

public class ObjectiveCanvas : HiddenUIObject
{
    #region SERIALIZED FIELDS

    [SerializeField]
    private MissionPanel missionPanelPrefab;

    [SerializeField]
    private Transform missionsParent;

    [SerializeField]
    private Transform hidePosition;

    [SerializeField]
    [Range(0, 3)]
    private float showHideTime;

    #endregion

    public readonly List<MissionPanel> ActiveMissionsPanels = new List<MissionPanel>();

    public event Action<int> OnMissionsUpdated;

    private Vector3 _showPosition;

    [Inject]
    private BlipCanvas _blipCanvas;

    [Inject]
    private EventsSavedLoader _eventsSavedLoader;
    
    [Inject]
    private MarkersController _markersController;

    private SignalBus _signalBus;

    /// <summary>
    /// Stores the bus, declares the refresh signal on it, and then subscribes, so the bus knows the
    /// signal type before the handler is attached.
    /// </summary>
    [Inject]
    private void SubscribeToSignals(SignalBus signalBus)
    {
        _signalBus = signalBus;
       
       _signalBus.DeclareSignal<RefreshMissionPanelSignal>();
        _signalBus.Subscribe<RefreshMissionPanelSignal>(RefreshMissionPanel);
    }

    protected override void Awake()
    {
        base.Awake();

        // Destroys every existing child so that the tracked panel list and the visible children
        // start out matching.
        ClearObjectivesParent();

        DOTween.Init();
        // The parent's starting position becomes the shown position that ShowObjectives tweens
        // back to. It is read here, before any hide tween has moved the parent.
        _showPosition = missionsParent.position;

        // Completed objectives reported by the loader are marked on the open panels. OnDestroy
        // removes this handler again.
        _eventsSavedLoader.OnLoadCompletedObjective += MarkObjectiveCompleted;
    }

    private void OnDestroy() =>
        _eventsSavedLoader.OnLoadCompletedObjective -= MarkObjectiveCompleted;

    private void ClearObjectivesParent()
    {
        // Walks from the last child down to index 0. For example, with 3 children it destroys
        // indexes 2, 1 and then 0.
        for (int i = missionsParent.childCount - 1; i > -1; i--)
        {
            Destroy(missionsParent.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Instantiates a panel under the parent and initializes it with the mission, the blip canvas
    /// and the markers controller. The panel is tracked until it reports that no objective is left.
    /// </summary>
    public void SpawnNewMissionPanel(Mission mission)
    {
        MissionPanel missionPanel = Instantiate(missionPanelPrefab, missionsParent);
        missionPanel.Init(mission, _blipCanvas, _markersController);
        missionPanel.NoObjectiveLeft += DestroyMissionPanel;

        ActiveMissionsPanels.Add(missionPanel);

        // Subscribers receive the count after the add. For example, they receive 2 when a second
        // panel is spawned.
        OnMissionsUpdated?.Invoke(ActiveMissionsPanels.Count);
    }

    public void HideObjectives() =>
        missionsParent.DOMove(hidePosition.position, showHideTime).SetEase(Ease.OutQuint);

    public void ShowObjectives() =>
        missionsParent.DOMove(_showPosition, showHideTime).SetEase(Ease.OutQuint);

    private void DestroyMissionPanel(MissionPanel missionPanel)
    {
        // Finds the panel's position in the list by reference. The panel's GameObject is then
        // destroyed, the panel is dropped from tracking and the new count is announced.
        int panelIndex = ActiveMissionsPanels.FindIndex(x => x == missionPanel);

        Destroy(missionPanel.gameObject);
        ActiveMissionsPanels.RemoveAt(panelIndex);

        OnMissionsUpdated?.Invoke(ActiveMissionsPanels.Count);
    }

    /// <summary>
    /// For each tracked panel, scans its mission's objective expressions. When an expression's
    /// objective equals the given one, the task panel with that objective id is marked complete,
    /// once per matching expression.
    /// </summary>
    private void MarkObjectiveCompleted(Objective objective)
    {
        foreach (MissionPanel missionPanel in ActiveMissionsPanels)
        {
            foreach (var exFullSlot in missionPanel.Mission.ObjectiveExpressions)
            {
                if (exFullSlot.objective.Equals(objective))
                {
                    ObjectiveTaskPanel exTask = missionPanel.GetTaskPanelByObjectiveId(objective.Id);
                    missionPanel.MarkObjectiveComplete(exTask);
                }
            }
        }
    }

    /// <summary>
    /// Logs an error and stops when the mission id is null or empty, or when no tracked panel has
    /// that id. Otherwise it refreshes the first matching panel.
    /// </summary>
    private void RefreshMissionPanel(RefreshMissionPanelSignal signal)
    {
        if (string.IsNullOrEmpty(signal.MissionId))
        {
            Debug.LogError("Invalid mission id passed to RefreshMissionPanelSignal");
            return;
        }

        var missionPanel = GetMissionPanel(signal.MissionId);
        
        if (missionPanel == null)
        {
            Debug.LogError($"Didn't found mission with id {signal.MissionId}");
            return;
        }

        missionPanel.Refresh();
    }

    /// <summary>
    /// Linear search that returns the first tracked panel whose mission id equals the given id
    /// exactly, or null when none does.
    /// </summary>
    [CanBeNull]
    private MissionPanel GetMissionPanel(string missionId)
    {
        foreach (MissionPanel missionPanel in ActiveMissionsPanels)
        {
            if (missionPanel.Mission.Id == missionId)
            {
                return missionPanel;
            }
        }

        return null;
    }
}
