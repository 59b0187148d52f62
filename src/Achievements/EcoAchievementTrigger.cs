/*
 * Counts gameplay days without a fallen tree or a moving vehicle and completes at sunrise when the
 * achieved-day count equals the threshold (24 here). A TreeFallenSignal, or any tracked vehicle
 * moving while days are counted, calls ResetProgress. Vehicles are tracked by hooking the enter
 * and exit vehicle events of each squad spawned after construction. Progress is stored per save id
 * in AchievementsData.EcoProgress on game save and is read back only when a save has been loaded.
 */
using System.Collections.Generic;
using Controllers;
using Gameplay.Signals;
using Gameplay.Units;
using Gameplay.Vehicles;
using Zenject;

namespace Achievements
{
    public sealed class EcoAchievementTrigger : TimeAchievementTrigger, Controllers.IUpdatable
    {
        private readonly SignalBus _signalBus;

        /// <summary>
        /// Squads whose vehicle events are hooked; kept so the handlers can be removed when a squad
        /// is removed or the trigger is disposed.
        /// </summary>
        private List<Group> _groups = new List<Group>();
        /// <summary>
        /// Vehicles currently entered by a squad, each listed once.
        /// </summary>
        private List<Vehicle> _vehiclesInUse = new List<Vehicle>();

        public EcoAchievementTrigger(AchievementsManager achievementsManager, SignalBus signalBus,
            string achId, int gameplayDay) : base(achievementsManager,
            achId, gameplayDay)
        {
            _signalBus = signalBus;

            if (IsCompleted) return;

            _achievementsManager.TimeController.AtSunrise += AtSunrise;

            // Static SquadsController events, so only squads spawned after this point are tracked.
            SquadsController.OnNewSquadSpawned += OnNewSquadSpawned;
            SquadsController.OnSquadRemoved += OnSquadRemoved;
            _signalBus.Subscribe<TreeFallenSignal>(OnTreeFall);
        }

        public override void OnGameSave(string saveId)
        {
            // Stored under the save id just written, so each save keeps its own day count.
            _achievementsManager.AchievementsData.EcoProgress.AddProgress(saveId, _achivedDays);
        }

        protected override void LoadProgress(AchievementsData data)
        {
            // For a game that was not loaded from a save, nothing is read here.
            if (!_achievementsManager.IsSaveLoaded)
            {
                return;
            }

            // Keyed by the last map played, the same key OnGameSave used when that save was
            // written.
            data.EcoProgress.TryGetProgress(SaveHandler.LastMapPlayed, out _achivedDays);
        }

        protected override void ResetProgress()
        {
            base.ResetProgress();

            if (!_achievementsManager.IsSaveLoaded)
            {
                return;
            }

            // After the base reset, the current day count is written under the last map played.
            _achievementsManager.AchievementsData.EcoProgress.AddProgress(SaveHandler.LastMapPlayed, _achivedDays);
        }

        private void OnTreeFall()
        {
            // Resets only when there is progress to lose.
            if (_achivedDays > 0)
            {
                ResetProgress();
            }
        }

        private void OnSquadRemoved(Group group)
        {
            if (_groups.Count == 0) return;

            for (int j = 0; j < _groups.Count; j++)
            {
                // Reference match: the squad's handlers are removed, it leaves the list, and the
                // search stops at the first hit.
                if (_groups[j] == group)
                {
                    group.VehicleHandler.OnGroupEnteredVehicle -= OnSquadEnterVehicle;
                    group.VehicleHandler.OnGroupExitedVehicle -= OnSquadExitedVehicle;

                    _groups.Remove(group);
                    return;
                }
            }
        }

        private void OnNewSquadSpawned(Group squad)
        {
            squad.VehicleHandler.OnGroupEnteredVehicle += OnSquadEnterVehicle;
            squad.VehicleHandler.OnGroupExitedVehicle += OnSquadExitedVehicle;
            _groups.Add(squad);
        }

        private void OnSquadEnterVehicle(Group group, Vehicle vehicle)
        {
            // Prevents duplicates when a second squad enters a vehicle that is already tracked.
            if (_vehiclesInUse.Contains(vehicle))
            {
                return;
            }

            _vehiclesInUse.Add(vehicle);
        }

        private void OnSquadExitedVehicle(Group group, Vehicle vehicle)
        {
            // The first exit removes the vehicle, even if another squad entered it too.
            if (!_vehiclesInUse.Contains(vehicle)) return;

            _vehiclesInUse.Remove(vehicle);
        }

        private void AtSunrise()
        {
            // Completion is checked only at sunrise, against the day count set from day changes.
            if (_achivedDays == _gameplayDayTreshold)
            {
                Complete();
            }
        }

        protected override void OnDayChanged(int day)
        {
            // Day changes from the time base class update the achieved-day count.
            SetAchivedDays(day);
        }

        protected override void OnDispose()
        {
            base.OnDispose();

            _achievementsManager.TimeController.AtSunrise -= AtSunrise;
            SquadsController.OnNewSquadSpawned -= OnNewSquadSpawned;
            SquadsController.OnSquadRemoved -= OnSquadRemoved;

            _signalBus.TryUnsubscribe<TreeFallenSignal>(OnTreeFall);

            for (int i = 0; i < _groups.Count; i++)
            {
                var group = _groups[i];
                group.VehicleHandler.OnGroupEnteredVehicle -= OnSquadEnterVehicle;
                group.VehicleHandler.OnGroupExitedVehicle -= OnSquadExitedVehicle;
            }

            _groups.Clear();
            // Lists are nulled after release. CustomUpdate is not reached afterwards, because
            // Complete sets IsCompleted after OnDispose and OnDisable clears the trigger list.
            _groups = null;

            _vehiclesInUse.Clear(); 
            _vehiclesInUse = null;
        }

        public void CustomUpdate()
        {
            // Per-frame check that only runs while days are counted and at least one vehicle is
            // occupied.
            if (_achivedDays == 0)
            {
                return;
            }

            if (_vehiclesInUse.Count == 0)
            {
                return;
            }

            for (int i = 0; i < _vehiclesInUse.Count; i++)
            {
                // The first moving vehicle resets progress and ends the check for this frame.
                if (_vehiclesInUse[i].Movement.IsMoving())
                {
                    ResetProgress();
                    return;
                }
            }
        }
    }
}
