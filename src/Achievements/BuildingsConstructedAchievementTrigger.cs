/*
 * Tracks distinct menu buildings whose structures reach the Completed state and completes once
 * their count reaches the total number of placeable objects across all building menu sections.
 * Finished structures arrive through StructureStateChangedSignal. Ids are held in a list seeded
 * from AchievementsData.ConstructedBuildings and merged back into it on SaveProgress, so progress
 * carries across sessions.
 */
using Data.Building;
using Gameplay.Rebuilding;
using Gameplay.Rebuilding.StateMachine;
using Gameplay.Rebuilding.StateMachine.Signals;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Zenject;

namespace Achievements
{
    public class BuildingsConstructedAchievementTrigger : BaseAchievementTrigger
    {
        public override string ProgressToString
        {
            get
            {
                if (!IsCompleted)
                {
                    // While incomplete, shows count/threshold followed by the builder's id list.
                    // The object cast lets ?? fall back to an empty string when no building has
                    // been recorded yet and the builder was never created.
                    return $"{_constructedBuildings.Count}/{_constructTreshold}{(object)_stringBuilder ?? string.Empty}";
                }
                else
                {
                    return $"{_constructTreshold}/{_constructTreshold}";
                }
            }
        }

        private List<string> _constructedBuildings;
        /// <summary>
        /// The sum of PlaceableObjectCount over every menu section; sections with 5, 3 and 4
        /// objects give 12.
        /// </summary>
        private int _constructTreshold;
        private StringBuilder _stringBuilder;

        public BuildingsConstructedAchievementTrigger(AchievementsManager achievementsManager, string achId) : base(
            achievementsManager, achId)
        {
            if (IsCompleted)
            {
                return;
            }

            _achievementsManager.SignalBus.Subscribe<StructureStateChangedSignal>(OnStructureStateChanged);
        }

        protected override void LoadProgress(AchievementsData data)
        {
            // Runs from the base constructor and accumulates from 0 once per trigger instance.
            for (int i = 0; i < BuildingsDatas.Instance.BuildingMenuSectionCount; i++)
            {
                _constructTreshold += BuildingsDatas.Instance.BuildingMenuSections[i].PlaceableObjectCount;
            }

            // A copy, so new ids reach the stored data only through SaveProgress.
            _constructedBuildings = new List<string>(data.ConstructedBuildings);
            PrintConstructedBuildings();
        }

        public override void SaveProgress()
        {
            base.SaveProgress();

            // Adds only ids not already stored, so the stored list gains no duplicates and keeps
            // its existing ids.
            for (int i = 0; i < _constructedBuildings.Count; i++)
            {
                if (!_achievementsManager.AchievementsData.ConstructedBuildings.Contains(_constructedBuildings[i]))
                {
                    _achievementsManager.AchievementsData.ConstructedBuildings.Add(_constructedBuildings[i]);
                }
            }
        }

        private void OnStructureStateChanged(StructureStateChangedSignal signal)
        {
            Structure structure = signal.Structure;
            StructureStateType stateType = structure.StateMachine.CurrentState.StateType;

            // Only transitions into Completed count; every other state change is ignored.
            if (stateType != StructureStateType.Completed)
            {
                return;
            }

            if (structure.Draft == null)
            {
                return;
            }

            var buildingId = structure.Draft.Id;

            // Buildings that are not listed in the menu do not count toward the threshold.
            if (!BuildingsDatas.Instance.IsBuildingInMenu(buildingId))
            {
                return;
            }

            // Finishing another structure with the same draft id adds nothing.
            if (_constructedBuildings.Contains(buildingId))
            {
                return;
            }

            AddConstructedBuilding(buildingId);
        }

        private void AddConstructedBuilding(string buildingId)
        {
            _constructedBuildings.Add(buildingId);

            LogPrinter.PrintLog($"{Id} constructed: {buildingId}", AchievementsManager.LogPrefix);
            PrintConstructedBuildings();

            // With a threshold of 12, the twelfth distinct id completes the achievement.
            if (_constructedBuildings.Count >= _constructTreshold)
            {
                Complete();
            }
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            _achievementsManager.SignalBus.TryUnsubscribe<StructureStateChangedSignal>(OnStructureStateChanged);
        }

        private void PrintConstructedBuildings()
        {
            if (_constructedBuildings == null || _constructedBuildings.Count == 0)
            {
                return;
            }

            // One builder is reused. It is rebuilt as a ":" line followed by one id per line for
            // ProgressToString.
            _stringBuilder ??= new StringBuilder();
            _stringBuilder.Clear();
            _stringBuilder.AppendLine(":");

            for (int i = 0; i < _constructedBuildings.Count; i++)
            {
                _stringBuilder.AppendLine(_constructedBuildings[i]);
            }
        }
    }
}
