/*
 * Keeps a priority-sorted list of completed buildings that have a positive house priority, and
 * hands citizens homes. A new citizen gets the controller's best house at once.
 * RequestClosestHouse queues a character, and Tick turns queued characters into pooled
 * HouseRequest jobs, at most 30 at a time. Tick also despawns finished requests, which assigns the
 * house they found, and raises OnWorkersReassigned. When the time of day changes to anything but
 * Day, housed citizens are moved to the main headquarters and told to find a better house. After a
 * load, a coroutine restores saved house ids one citizen per frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Controllers;
using Controllers.CharacterLogic;
using Controllers.Time;
using Core;
using Gameplay.Rebuilding.StateMachine;
using Gameplay.Units.Characters;
using Gameplay.Units.Interfaces;
using JetBrains.Annotations;
using Pathfinding;
using UnityEngine;
using Utilities.Extensions;
using Zenject;

namespace Gameplay.Buildings
{
    [UsedImplicitly]
    public class HouseAssigner : IDisposable, ITickable
    {
        public event Action OnWorkersReassigned;
        public IReadOnlyList<Building> Houses => _houses;

        [Inject] private readonly CoroutineRunner _coroutineRunner;
        [Inject] private readonly HouseRequest.Pool _houseRequestsPool;

        /// <summary>
        /// Characters waiting for a HouseRequest, drained by Tick in arrival order.
        /// </summary>
        private readonly Queue<Character> _requestingQueue = new();
        private readonly List<HouseRequest> _runningRequests = new();
        private readonly List<Building> _houses = new();
        /// <summary>
        /// Id lookup that HouseRequest uses to map job results back to buildings, updated together
        /// with _houses.
        /// </summary>
        private readonly Dictionary<long, Building> _idToHouse = new();

        private readonly CitizensController _citizensController;
        private readonly BuildingsController _buildingsController;
        private readonly TimeController _timeController;

        private Coroutine _assignLoadedHousesRoutine;

        /// <summary>
        /// Cap on HouseRequest jobs alive at once; further requests wait in the queue until slots
        /// free up.
        /// </summary>
        private const int MaxRunningRequests = 30;

        public HouseAssigner(CitizensController citizensController, BuildingsController buildingsController,
            TimeController timeController)
        {
            _citizensController = citizensController;
            _buildingsController = buildingsController;
            // The time-of-day event is static and is subscribed through the type, not through the
            // injected instance.
            TimeController.OnTimeOfDayChanged += TimeOfDayChanged;
            _buildingsController.OnBuildingStateChanged += OnBuildingStateChanged;
            Serialization.SaveLoaders.BuildingsLoader.OnBuildingsLoaded += OnBuildingsLoaded;
            _citizensController.OnCitizenAdded += AssignHouse;
        }

        public void Tick()
        {
            // Walking backwards lets completed requests be removed by index without skipping any.
            // Despawning a request runs its OnDespawned, which assigns the found house, so the
            // event fires after each assignment.
            for (var i = _runningRequests.Count - 1; i >= 0; i--)
            {
                var request = _runningRequests[i];
                if (!request.IsCompleted)
                {
                    continue;
                }

                _runningRequests.RemoveAt(i);
                _houseRequestsPool.Despawn(request);
                OnWorkersReassigned?.Invoke();
            }

            // Refills up to the cap. With 28 running and 5 queued, 2 are spawned and 3 wait for a
            // later Tick.
            while (_requestingQueue.Count > 0 && _runningRequests.Count < MaxRunningRequests)
            {
                _runningRequests.Add(_houseRequestsPool.Spawn(_requestingQueue.Dequeue()));
            }
        }

        public void Dispose()
        {
            DisposeRunningRequests();
            TimeController.OnTimeOfDayChanged -= TimeOfDayChanged;
            Serialization.SaveLoaders.BuildingsLoader.OnBuildingsLoaded -= OnBuildingsLoaded;
        }

        /// <summary>
        /// Citizens beyond the total living capacity, never negative. 120 citizens with a capacity
        /// of 100 give 20, and 80 citizens with 100 give 0.
        /// </summary>
        public int GetHomelessCount() => Mathf.Clamp(CitizensController.CitizensCount -
                                                     _buildingsController.GetLivingQuartersCapacity(), 0,
            int.MaxValue);

        private void DisposeRunningRequests()
        {
            for (int i = _runningRequests.Count - 1; i >= 0; i--)
            {
                _houseRequestsPool.Despawn(_runningRequests[i]);
            }
        }

        private void TimeOfDayChanged(TimesOfDayContainer.TimeOfDay timeOfDay)
        {
            // Listeners are notified on every change, including a change to Day.
            OnWorkersReassigned?.Invoke();
            if (timeOfDay.TimeOfDayType == TimeOfDayType.Day)
            {
                return;
            }

            // Each resident is first set to live at the main headquarters, then asked to find its
            // best house.
            for (var i = 0; i < _houses.Count; i++)
            {
                for (int j = _houses[i].LivingCitizens.Count - 1; j >= 0; j--)
                {
                    var character = _houses[i].LivingCitizens[j];
                    character.HouseData.House = BuildingsController.MainHeadquarter;
                    character.FindBestHouse();
                }
            }
        }

        public void AssignHouse(Character citizen)
        {
            // The controller's choice is used directly, with no job or queue.
            citizen.HouseData.House = _buildingsController.GetBestHouseToLive();
            OnWorkersReassigned?.Invoke();
        }

        private void OnBuildingStateChanged(Building building)
        {
            // Buildings with zero or negative HousePriority are never tracked as houses.
            if (building.Draft.HousePriority <= 0)
            {
                return;
            }

            if (building.StateMachine.CurrentState.StateType == StructureStateType.Completed)
            {
                // Inserted using HousePriorityCompere, which ranks higher priority first. TryAdd
                // leaves an id that is already present unchanged.
                _houses.AddSorted(building, new HousePriorityCompere());
                _idToHouse.TryAdd(building.ID, building);
                if (BuildingsController.MainHeadquarter)
                {
                    // The main headquarters, if one exists, is passed the new house's citizen
                    // capacity.
                    BuildingsController.MainHeadquarter.FindNewHousesForCitizens(building.GetCitizensCapacity());
                }
            }
            else
            {
                // Any state other than Completed removes the building from both collections, and
                // -1 is passed to the building's own FindNewHousesForCitizens.
                _houses.Remove(building);
                _idToHouse.Remove(building.ID);
                building.FindNewHousesForCitizens(-1);
            }
        }

        private void OnBuildingsLoaded()
        {
            // A second load event restarts the routine, so two never run at once.
            if (_assignLoadedHousesRoutine != null)
            {
                _coroutineRunner.StopCoroutine(_assignLoadedHousesRoutine);
            }

            _assignLoadedHousesRoutine = _coroutineRunner.StartCoroutine(AssignLoadedHouses());
        }

        private IEnumerator AssignLoadedHouses()
        {
            for (int i = _citizensController.Citizens.Count - 1; i >= 0; i--)
            {
                var citizen = _citizensController.Citizens[i];
                // Citizens whose saved HouseId is 0 are skipped.
                if (citizen.CharacterInfo.HouseId == 0)
                {
                    continue;
                }

                citizen.HouseData.House = _buildingsController.GetAdaptedBuildingsById(citizen.CharacterInfo.HouseId);

                // Yielding after each assigned citizen spreads the work over frames; skipped
                // citizens cost no frame.
                yield return null;
            }

            OnWorkersReassigned?.Invoke();
        }

        public bool TryGetHouse(long id, out Building building) => _idToHouse.TryGetValue(id, out building);

        public void RequestClosestHouse(Character character) => _requestingQueue.Enqueue(character);
    }
}
