/*
 * Tracks which vehicles squads have moved, and completes when the number of distinct operated
 * vehicle ids equals the number of vehicle types found in the generator config. Every squad,
 * present at creation or spawned later, gets enter and exit handlers. Entering an eligible vehicle
 * puts it on a watch list, and leaving takes it off. CustomUpdate promotes any watched vehicle
 * that is moving to operated. Operated ids are merged into AchievementsData on save, and loading
 * drops stored entries that name unavailable vehicle types.
 */
using System;
using System.Collections.Generic;
using Controllers;
using Gameplay.Units;
using Gameplay.Vehicles;
using MapOperator.Runtime.Drafts.Vehicles;

namespace Achievements
{
    public class VehiclesOperatedAchievementTrigger : BaseAchievementTrigger, IUpdatable
    {
        /// <summary>
        /// Squads whose vehicle events are hooked, kept so they can be unhooked on removal or
        /// dispose.
        /// </summary>
        private List<Group> _groups = new List<Group>();
        private List<string> _operatedVehicles;
        /// <summary>
        /// Entered vehicles waiting to be seen moving.
        /// </summary>
        private List<Vehicle> _vehiclesInUse = new List<Vehicle>();
        private List<VehicleType> _vehiclesAvailable;
        
        public override string ProgressToString => string.Format("{0}/{1}", _operatedVehicles.Count, _vehiclesAvailable.Count);

        public VehiclesOperatedAchievementTrigger(AchievementsManager achievementsManager, string achId)
            : base(achievementsManager, achId)
        {
            if (IsCompleted)
                return;

            foreach (Group squad in _achievementsManager.SquadsController.Squads)
            {
                OnNewSquadSpawned(squad);
                
                // A squad already inside a vehicle at creation is treated as if it had just
                // entered.
                if(!squad.VehicleHandler.HaveVehicle())
                    continue;
                
                OnSquadEnterVehicle(squad, squad.VehicleHandler.Vehicle);
            }

            SquadsController.OnNewSquadSpawned += OnNewSquadSpawned;
            SquadsController.OnSquadRemoved += OnSquadRemoved;
        }

        protected override void LoadProgress(AchievementsData data)
        {
            _operatedVehicles = new List<string>(data.OperatedVehicles);

            _vehiclesAvailable = new List<VehicleType>();
            
            foreach (VehicleSet vehicleSet in _achievementsManager.VehiclesGeneratorConfig.VehicleSets)
            {
                foreach (VehicleConfig vehicleConfig in vehicleSet.VehicleConfigs)
                {
                    // Configs whose draft is not VehicleData are skipped, and repeated types are
                    // added once, so each type counts once.
                    var vehicleData = vehicleConfig.VehicleDraft as VehicleData;

                    if (vehicleData == null)
                        continue;

                    if(_vehiclesAvailable.Contains(vehicleData.GetVehicleType()))
                        continue;
                    
                    _vehiclesAvailable.Add(vehicleData.GetVehicleType());
                }
            }

            if (_operatedVehicles.Count > 0)
            {
                // Walks backward so removing an entry does not shift ones still to be checked.
                // Entries that do not parse as a VehicleType stay.
                for (int i = _operatedVehicles.Count - 1; i >= 0; i--)
                {
                    bool isVehicle = Enum.TryParse(_operatedVehicles[i], out VehicleType vehicleType);

                    if(!isVehicle)
                        continue;
                    
                    if(!_vehiclesAvailable.Contains(vehicleType))
                        _operatedVehicles.Remove(_operatedVehicles[i]);
                }
            }
        }

        public override void SaveProgress()
        {
            base.SaveProgress();
            
            for (int i = 0; i < _operatedVehicles.Count; i++)
            {
                // Only ids missing from the saved list are appended, so repeated saves do not
                // duplicate them.
                if(_achievementsManager.AchievementsData.OperatedVehicles.Contains(_operatedVehicles[i]))
                    continue;
                
                _achievementsManager.AchievementsData.OperatedVehicles.Add(_operatedVehicles[i]);
            }
        }
        
        private void OnSquadRemoved(Group group)
        {
            if (_groups.Count == 0)
                return;
            
            for (int i = 0; i < _groups.Count; i++)
            {
                if (_groups[i] != group)
                    continue;
                
                group.VehicleHandler.OnGroupEnteredVehicle -= OnSquadEnterVehicle;
                group.VehicleHandler.OnGroupExitedVehicle -= OnSquadExitedVehicle;
                _groups.Remove(group);
                // Stops after the match, since the list has just changed under the loop.
                break;
            }
        }

        private void OnNewSquadSpawned(Group squad)
        {
            // Prevents a second set of handlers when the same squad arrives again.
            if (_groups.Contains(squad))
                return;
            
            squad.VehicleHandler.OnGroupEnteredVehicle += OnSquadEnterVehicle;
            squad.VehicleHandler.OnGroupExitedVehicle += OnSquadExitedVehicle;
            _groups.Add(squad);
        }
        
        private void OnSquadEnterVehicle(Group group, Vehicle vehicle)
        {
            // Vehicles of unavailable types, ids already operated, and vehicles already watched
            // are ignored.
            if(!_vehiclesAvailable.Contains(vehicle.Data.GetVehicleType()))
                return;
			
            if(_operatedVehicles.Contains(vehicle.Data.GetId()))
                return;
			
            if(_vehiclesInUse.Contains(vehicle))
                return;
			
            _vehiclesInUse.Add(vehicle);
        }
        private void OnSquadExitedVehicle(Group group, Vehicle vehicle)
        {
            if(!_vehiclesInUse.Contains(vehicle))
                return;
            _vehiclesInUse.Remove(vehicle);
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            SquadsController.OnNewSquadSpawned -= OnNewSquadSpawned;
            SquadsController.OnSquadRemoved -= OnSquadRemoved;
            
            for (int i = 0; i < _groups.Count; i++)
            {
                Group group = _groups[i];
                group.VehicleHandler.OnGroupEnteredVehicle -= OnSquadEnterVehicle;
                group.VehicleHandler.OnGroupExitedVehicle -= OnSquadExitedVehicle;
            }
            
            _groups.Clear();
            _groups = null;
            
            _vehiclesInUse.Clear();
            _vehiclesInUse = null;
        }

        public void CustomUpdate()
        {
            if(_vehiclesInUse.Count == 0)
                return;
			
            // Iterates backward because OnVehicleOperated removes the current entry.
            for (int i = _vehiclesInUse.Count - 1; i >= 0; i--)
            {
                if(!_vehiclesInUse[i].Movement.IsMoving())
                    continue;
				
                OnVehicleOperated(_vehiclesInUse[i]);
            }
        }

        private void OnVehicleOperated(Vehicle vehicle)
        {
            // The vehicle leaves the watch list before the id check, so a known id is dropped
            // without being counted again.
            _vehiclesInUse.Remove(vehicle);
			
            string vehicleId = vehicle.Data.GetId();

            if (_operatedVehicles.Contains(vehicleId))
                return;
			
            _operatedVehicles.Add(vehicleId);
            LogPrinter.PrintLogEditorOrDevBuild($"{Id} Add vehicle: {vehicleId}", "[Achievements] ");
				
            // Example: with three available types and two ids stored, a third new id seen moving
            // makes 3 equal 3 and completes.
            if (_operatedVehicles.Count == _vehiclesAvailable.Count)
                Complete();
        }
    }
}
