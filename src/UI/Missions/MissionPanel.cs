/*
 * Shows one mission in the HUD. Init binds a Mission, localises its title and an optional tooltip,
 * and spawns one task row per objective. It then sizes the panel to the row count, starts a fill
 * timer and plays the show animation. Completed objectives mark their rows finished. When the
 * mission ends, the panel hides and then raises NoObjectiveLeft so its owner can remove it. A
 * click either shows a blip or steps through the mission's map markers with FollowMarker; the
 * markers are fetched from the MarkersController on demand and dropped as they are destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EventsSystem;
using EventsSystem.Missions;
using EventsSystem.Objectives;
using Language;
using TMPro;
using UI.Effects;
using UI.Tooltips;
using UITools;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;


namespace UI.Missions
{
    public class MissionPanel : MonoBehaviour
    {
        private const float MAX_TRIGGER_WIDTH = 600f;
        private const float TASKS_LIST_WIDTH_OFFSET = 118f;
        private const float TASKS_LIST_HEIGHT_OFFSET = 65f;
        private const float TASK_CHAR_WIDTH = 7f;
        private const float TASK_HEIGHT = 20f;

        private static readonly int On = Animator.StringToHash("On");

        [SerializeField] private ObjectiveTaskPanel taskPanelPrefab;
        [SerializeField] private RectTransform missionPanel;
        [SerializeField] private RectTransform taskParent;
        [SerializeField] private TextMeshProUGUI title;
        [SerializeField] private Image timerImage;
        [SerializeField] private Image iconImage;
        [SerializeField] private EventTriggerComponent eventTriggerComponent;
        [SerializeField] private TooltipTriggerUI tooltipTrigger;
        [SerializeField] private MissionPanelAnimator missionPanelAnimator;
        /// <summary>
        /// Holds rows for objectives that are still open; MarkObjectiveComplete removes a row from
        /// this list but leaves it under taskParent.
        /// </summary>
        [SerializeField] private List<ObjectiveTaskPanel> objectiveTasks = new List<ObjectiveTaskPanel>();

        /// <summary>
        /// Cached in Awake so every timer tick yields the same instance instead of allocating a new
        /// one.
        /// </summary>
        private WaitForSeconds _resolveTimeUpdateInterval;


        /// <summary>
        /// Raised once the hide animation that follows the mission's end has run, with this panel
        /// as the argument.
        /// </summary>
        public Action<MissionPanel> NoObjectiveLeft;

        /// <summary>
        /// Index into _assignedMarkers of the marker followed last; CenterOnMarker advances it and
        /// wraps it to 0.
        /// </summary>
        private int _lastCenteredMarkerIndex;
        /// <summary>
        /// Markers in this list have UpdateMarkerList and Highlight attached, and
        /// ClearAssignedMarkers detaches both before emptying it.
        /// </summary>
        private List<EventMarker> _assignedMarkers = new List<EventMarker>();
        private BlipCanvas _blipCanvas;
        private MarkersController _markersController;

        public Mission Mission { get; private set; }

        private void Awake()
        {
            _resolveTimeUpdateInterval = new WaitForSeconds(0.1f);
            // Awake runs before Init, so a click can arrive while Mission is still unset.
            eventTriggerComponent.OnPointerClickAction += OnClick;
        }

        /// <summary>
        /// Must run once per panel. Every objective's OnComplete gets a handler bound to its own
        /// row, so a row is marked done no matter when its objective completes.
        /// </summary>
        public void Init(Mission mission, BlipCanvas blipCanvas, MarkersController markersController)
        {
            Mission = mission;
            _blipCanvas = blipCanvas;
            _markersController = markersController;

            //tooltip
            string tooltipString = Language.LEManager.Get($"{Mission.Id}_tooltip", true);
            tooltipString = GameInput.ControlsDescriptionReplacer.CheckAndReplaceControlsDescription(tooltipString);

            // The replaced lookup result is compared with the raw key, so the tooltip is set up
            // only when the lookup returned text other than the key itself.
            if (tooltipString != Mission.Id + "_tooltip")
            {
                tooltipTrigger.Init();
                tooltipTrigger.SetId(tooltipString);
            }

            title.text = LEManager.Get(Mission.Id + "_title");

            foreach (var objExpression in Mission.ObjectiveExpressions)
            {
                var objective = objExpression.objective;
                var taskPanel = SpawnTaskPanel(objective);
                objective.OnComplete += () => MarkObjectiveComplete(taskPanel);
            }

            Mission.OnEnd += OnMissionEnded;

            InitTimer(Mission);

            // The size is set before the forced layout rebuild so that the rebuild already uses
            // the new height of the task list.
            SetTriggerSize(GetTasksCount());
            LayoutRebuilder.ForceRebuildLayoutImmediate(taskParent);
            missionPanelAnimator.Init();
            missionPanelAnimator.ShowPanel();
        }

        private void OnMissionEnded(MissionResult result)
        {
            // NoObjectiveLeft is passed as the HidePanel callback, so listeners hear of the end
            // only after the hide animation has been started, and not at the moment the mission
            // ends.
            missionPanelAnimator.HidePanel(() =>
            {
                NoObjectiveLeft?.Invoke(this);
            });
        }

        /// <summary>
        /// Only the height changes; the width is kept from missionPanel. Example: 3 tasks give 20 ×
        /// 3 + 65 = 125, and the click area and the panel both become that tall.
        /// </summary>
        private void SetTriggerSize(int tasks)
        {
            //we have fixed width, so we need to only calculate height based on number of objectives
            var tr = eventTriggerComponent.GetComponent<RectTransform>();
            float height = TASK_HEIGHT * tasks + TASKS_LIST_HEIGHT_OFFSET;
            var size = new Vector2(missionPanel.sizeDelta.x, height);

            // The click area and the visible panel get the same size, so clicks cover the whole
            // panel.
            tr.sizeDelta = size;
            missionPanel.sizeDelta = size;
        }

        /// <summary>
        /// Finds the row by reference; a row that is not in the list, or was already removed, is
        /// still marked finished but the list stays unchanged.
        /// </summary>
        public void MarkObjectiveComplete(ObjectiveTaskPanel taskPanel)
        {
            taskPanel.MarkAsFinished();
            int index = objectiveTasks.FindIndex(x => x == taskPanel);
            if (index >= 0)
            {
                objectiveTasks.RemoveAt(index);
            }
        }

        private ObjectiveTaskPanel SpawnTaskPanel(Objective objective)
        {
            var ob = Instantiate<ObjectiveTaskPanel>(taskPanelPrefab, taskParent);
            ob.Init(objective);
            objectiveTasks.Add(ob);
            return ob;
        }

        /// <summary>
        /// Counts every child of taskParent, finished rows included, so the panel keeps its height
        /// as objectives complete.
        /// </summary>
        private int GetTasksCount()
        {
            return taskParent.childCount;
        }

        private void InitTimer(Mission mission)
        {
            // A time of exactly 0 means the mission has no timer, so the fill is emptied and no
            // coroutine runs.
            if (mission.TimeToResolve == 0f)
            {
                timerImage.fillAmount = 0;
                return;
            }
            StartCoroutine(TimerCoroutine());
        }

        /// <summary>
        /// Refreshes the fill ten times a second. The loop stops as soon as the remaining time is
        /// no longer positive, and the fill keeps the last value written.
        /// </summary>
        private IEnumerator TimerCoroutine()
        {
            while (Mission.TimeToResolve > 0)
            {
                timerImage.fillAmount = Mission.TimeToResolve01;
                yield return _resolveTimeUpdateInterval;
            }
        }

        private void OnDestroy()
        {
            eventTriggerComponent.OnPointerClickAction -= OnClick;
            // The Unity object truth test skips this block when Init never ran or the mission
            // object is already destroyed.
            if (Mission)
            {
                foreach (var objExpression in Mission.ObjectiveExpressions)
                {
                    // Assigning null removes every OnComplete subscriber of the objective, not
                    // only the one this panel added.
                    objExpression.objective.OnComplete = null;
                }
            }

            ClearAssignedMarkers();
        }

        private void ClearAssignedMarkers()
        {
            foreach (var eventMarker in _assignedMarkers)
            {
                eventMarker.OnDestroy -= UpdateMarkerList;
                eventMarker.OnClickPrimary -= Highlight;
            }

            _assignedMarkers.Clear();
        }

        public void Highlight()
        {
        }

        /// <summary>
        /// CenterOnMarker steps through the mission's markers; any other target is passed to the
        /// blip canvas to show.
        /// </summary>
        private void OnClick(UnityEngine.EventSystems.PointerEventData eventData)
        {
            if (Mission.missionPanelBlipTarget == BlipTarget.CenterOnMarker)
            {
                CenterOnMarker();
            }
            else
            {
                _blipCanvas.ShowBlip(Mission.missionPanelBlipTarget);
            }
        }

        /// <summary>
        /// Markers are fetched on demand when the list is empty; if none exist even after that,
        /// nothing happens. With one marker it is always followed. With several, the next one after
        /// the last index is followed, wrapping around: with 3 markers and index 0 the click
        /// follows marker 1, then 2, then 0. If the stored index is past the end of the list, no
        /// marker matches and the click does nothing.
        /// </summary>
        private void CenterOnMarker()
        {
            if (_assignedMarkers.Count == 0)
            {
                RefreshMarkers();
            }
            if (_assignedMarkers.Count == 1)
            {
                _markersController.FollowMarker(_assignedMarkers[0]);
            }
            else
            {
                for (int i = 0; i < _assignedMarkers.Count; i++)
                {
                    if (i == _lastCenteredMarkerIndex)
                    {
                        // The pre-increment moves to the next slot and falls back to 0 once it
                        // would pass the last marker.
                        _lastCenteredMarkerIndex = ++i <= _assignedMarkers.Count - 1 ? i : 0;
                        _markersController.FollowMarker(_assignedMarkers[_lastCenteredMarkerIndex]);
                        break;
                    }
                }
            }
        }

        public void Refresh()
        {
            RefreshMarkers();
        }

        /// <summary>
        /// Rebuilds the list from the controller's markers for this mission id and restarts the
        /// cycle at 0, after detaching the handlers from the old markers.
        /// </summary>
        private void RefreshMarkers()
        {
            ClearAssignedMarkers();
            _lastCenteredMarkerIndex = 0;
            var markers = _markersController.GetMarkersByMissionId(Mission.Id);
            foreach (var marker in markers)
            {
               AddMarker(marker);
            }
        }

        /// <summary>
        /// Public so markers created later can join the cycle; the same marker added twice would
        /// appear twice and be subscribed twice.
        /// </summary>
        public void AddMarker(EventMarker marker)
        {
            _assignedMarkers.Add(marker);
            marker.OnDestroy += UpdateMarkerList;
            marker.OnClickPrimary += Highlight;
        }

        /// <summary>
        /// Called by a marker being destroyed. The index is reset while more than one marker
        /// remains so the cycle restarts from the beginning of the shorter list; with one marker
        /// left, CenterOnMarker takes the single-marker branch.
        /// </summary>
        private void UpdateMarkerList(EventMarker obj)
        {
            _assignedMarkers.Remove(obj);
            if (_assignedMarkers.Count > 1)
            {
                _lastCenteredMarkerIndex = 0;
            }
        }

        /// <summary>
        /// Searches only open rows, so it returns null for completed objectives and for unknown
        /// ids.
        /// </summary>
        public ObjectiveTaskPanel GetTaskPanelByObjectiveId(string objectiveId)
        {
            return objectiveTasks.Find(x => x.Objective.Id == objectiveId);
        }
    }
}
