/*
 * A pooled, single-use search for one character's house. On spawn it copies every tracked house
 * into a native list and schedules SortHousesJob from the character's position. HouseAssigner
 * polls IsCompleted and then despawns the request. Despawning waits for the job, assigns the first
 * house in sorted order that has room or is already the character's, and frees the list.
 */
using Controllers;
using Controllers.CharacterLogic;
using Gameplay.Units.Characters;
using JetBrains.Annotations;
using Pathfinding;
using Serialization;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;
using Zenject;

namespace Gameplay.Buildings
{
    [UsedImplicitly]
    public class HouseRequest : IPoolable<Character>
    {
        [Inject] private HouseAssigner _houseAssigner;

        private NativeList<JobHouseData> _jobHousesData;
        private JobHandle _jobHandle;
        private Character _character;
        private bool _forcedComplete;
        public bool IsCompleted => _forcedComplete || _jobHandle.IsCompleted;

        public void OnSpawned(Character character)
        {
            _character = character;
            if (_houseAssigner.Houses.Count == 0)
            {
                // With no houses, neither a job nor a list is created, so the request reports
                // completion at once and OnDespawned returns early.
                _forcedComplete = true;
                return;
            }

            // TempJob memory is meant to live only a few frames; OnDespawned disposes it once the
            // request is collected.
            _jobHousesData = new NativeList<JobHouseData>(Allocator.TempJob);

            foreach (var house in _houseAssigner.Houses)
            {
                _jobHousesData.Add(house.GetHouseData());
            }

            var jobData = new SortHousesJob
            {
                Houses = _jobHousesData,
                From = (Int3)character.Position
            };

            _jobHandle = jobData.Schedule();
        }

        public void OnDespawned()
        {
            // The job must be completed before its list can be read or disposed on the main
            // thread.
            _jobHandle.Complete();
            if (!_jobHousesData.IsCreated)
            {
                return;
            }

            if (_character != null)
            {
                AssignFoundHouse();
            }

            _jobHousesData.Dispose();
        }

        private void AssignFoundHouse()
        {
            for (int i = 0; i < _jobHousesData.Length; i++)
            {
                // Houses removed since the snapshot are no longer in the id map and are skipped.
                if (!_houseAssigner.TryGetHouse(_jobHousesData[i].ID, out var house))
                {
                    continue;
                }

                var hasSpace = house.HasSpaceForCitizen();
                var currentHouse = _character.HouseData.House == house;

                // Keeping the current house is accepted even when it is full, so a resident is not
                // pushed out by its own place.
                if (hasSpace || currentHouse)
                {
                    _character.HouseData.House = house;
                    break;
                }
            }
        }

        [UsedImplicitly]
        public class Pool : PoolableMemoryPool<Character, HouseRequest>
        {
        }
    }
}
