/*
 * Defines a mission asset holding objective expressions, action lists run on start, failure and
 * success, a time limit and an optional fail condition referenced by id. Saving validates the
 * objectives, copies each objective's id into its expression and saves every objective, then
 * writes the mission through EventsSystemSerializer. At run time the remaining time is tracked
 * apart from the configured limit. The fail condition is loaded from its id on demand, and the
 * outcome reaches OnEnd subscribers through InvokeMissionEnded.
 */
using System;
using System.Collections.Generic;
using EventsSystem.Actions;
using EventsSystem.Conditions;
using JetBrains.Annotations;
using Newtonsoft.Json;
using UI.Effects;
using UnityEngine;

namespace EventsSystem.Missions
{
    [CreateAssetMenu(fileName = "Mission", menuName = "EventsSystem/Mission")]
    public class Mission : SaveableScriptableObject
    {
        /// <summary>
        /// Stored by Unity and by JSON but hidden from the default inspector; editing goes through
        /// other UI.
        /// </summary>
        [SerializeField, JsonProperty] [HideInInspector] private List<Objectives.ObjectiveExpression> objectiveExpressions = new List<Objectives.ObjectiveExpression>();
        [SerializeField, JsonProperty] [HideInInspector] private List<ActionDraft> actionsOnStart = new List<ActionDraft>();
        [SerializeField, JsonProperty] [HideInInspector] private List<ActionDraft> actionsOnFail = new List<ActionDraft>();
        [SerializeField, JsonProperty] [HideInInspector] private List<ActionDraft> actionsOnSuccess = new List<ActionDraft>();
        
        /// <summary>
        /// Configured time limit; the remaining time lives in _currentTimeToResolve, which is not
        /// written to JSON.
        /// </summary>
        [SerializeField, JsonProperty] private float timeToResolve;
        [JsonIgnore] public float TimeToResolve
        {
            get
            {
                // A remaining time of exactly 0 counts as not yet started, so the next read
                // refills it from the configured limit.
                if (_currentTimeToResolve == 0f) _currentTimeToResolve = timeToResolve;
                return _currentTimeToResolve;
            }
            set => _currentTimeToResolve = value;
        }
        
        /// <summary>
        /// Remaining share of the limit: with a limit of 60 and 15 left, this gives 0.25.
        /// </summary>
        public float TimeToResolve01 => TimeToResolve / timeToResolve;
        
        public BlipTarget missionPanelBlipTarget;

        [HideInInspector] public string failConditionId;
        [JsonIgnore] public Condition FailCondition { get; private set; }

        [JsonIgnore] private float _currentTimeToResolve;
        public event Action<MissionResult> OnEnd;
        
        protected override void Awake()
        {
            base.Awake();
            // Points saving at the mission folder once the base class has initialized.
            directoryToSaveScriptableObj = EventsSystemSerializer.MissionPathScriptableObjects;
        }

        public void LoadFailCondition()
        {
            // A condition already in memory wins over the stored id; the id is only refreshed to
            // match it.
            if (FailCondition != null)
            {
                ReassignFailConditionId();
                return;
            }
            
            if (string.IsNullOrEmpty(failConditionId)) return;

            // If loading returns null, the following call clears failConditionId.
            FailCondition = EventsSystemSerializer.LoadCondition(failConditionId);
            ReassignFailConditionId();
        }

        private void ReassignFailConditionId()
        {
            if (FailCondition == null)
            {
                failConditionId = null;
                return;
            }

            failConditionId = FailCondition.Id;
        }

        public override void OnSave()
        {
            // ValidateObjectives returns true when the objectives are unusable, and in that case
            // nothing is saved.
            if (ValidateObjectives())
            {
                Debug.LogError("Empty or invalid objectives! Saving aborted.");
                return;
            }
            
            foreach (var objectiveExpression in objectiveExpressions)
            {
                // The mission refers to objectives by id, so each id is copied in and each
                // objective is saved on its own before the mission JSON is written.
                objectiveExpression.objectiveId = objectiveExpression.objective.Id;
                objectiveExpression.objective.OnSave();
            }

            EventsSystemSerializer.SaveMissionToJson(this);
        }

        private bool ValidateObjectives()
        {
            // True for a null or empty list, or for any entry lacking an objective or its id; the
            // null test comes first so Count is never read on null.
            return objectiveExpressions == null || objectiveExpressions.Count == 0 || IsAnyObjectiveIsNull();
        }

        private bool IsAnyObjectiveIsNull()
        {
            foreach (var objectiveExpression in objectiveExpressions)
            {
                if (objectiveExpression == null || objectiveExpression.objective == null ||
                    objectiveExpression.objective.IsIdNullOrEmpty()) return true;
            }

            return false;
        }

        [JsonIgnore] public List<Objectives.ObjectiveExpression> ObjectiveExpressions => objectiveExpressions;
        [JsonIgnore] public List<ActionDraft> ActionsOnStart => actionsOnStart;

        [JsonIgnore] public List<ActionDraft> ActionsOnFail => actionsOnFail;

        [JsonIgnore] public List<ActionDraft> ActionsOnSuccess => actionsOnSuccess;
        

        public void InvokeMissionEnded(MissionResult result) => OnEnd?.Invoke(result);

        public void TryCompleteObjectives()
        {
            // Completes every non-null objective that is flagged to finish at start and is not
            // already completed.
            for (int i = objectiveExpressions.Count - 1; i >= 0; i--)
            {
                var expression = objectiveExpressions[i];
                if (expression != null && expression.objective != null && !expression.objective.Completed &&
                    expression.objective.CompleteAtStart) expression.objective.Complete();
            }
        }
    }
}
