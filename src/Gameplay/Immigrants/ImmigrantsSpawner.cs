/*
 * Produces immigrant waves and runs a passive countdown that spawns a wave without any broadcast.
 * Each update refreshes the flexibility multiplier and then, while the content state
 * ContentStateId is unlocked, lowers CurrentCooldown; ImmigrantsController reads and resets the
 * same field for broadcasts. A wave's size comes from the current number of workers and soldiers,
 * and the wave is split into groups of at most ten that share one helping ID. A count can be
 * cached beforehand so that the next spawn uses exactly that number.
 */
using System;
using Controllers;
using Controllers.CharacterLogic;
using Controllers.Time;
using Game;
using Gameplay.GameResources;
using Gameplay.Units;
using Gameplay.Units.Enemy;
using Gameplay.Units.Player.Workers;
using Gameplay.Vehicles;
using JetBrains.Annotations;
using MapOperator.Runtime.Utils.Extensions;
using Serialization;
using Serialization.Data;
using SpawnSystem;
using UnityEngine;
using UnityEngine.Internal;
using Zenject;
using Random = UnityEngine.Random;

namespace Gameplay.Immigrants
{
    [UsedImplicitly]
    public class ImmigrantsSpawner : IUpdatable, IInitializable, IDisposable
    {
        public int LastCachedImmigrantsCount { get; private set; }
        public float CitizenshipFlexibilityMultiplier { get; private set; }
        public const string ContentStateId = "outtrans_welcome";

        [Inject]
        private ImmigrantsSettings _settings;

        [Inject]
        private GroupBuilder _groupBuilder;

        [Inject]
        private GameConfig _gameConfig;

        [Inject]
        private SpawnSystemController _spawnSystemController;

        [Inject]
        private CitizensController _citizensController;

        [Inject]
        private IdProvider _idProvider;

        private ContentStateController _contentStateController;

        /// <summary>
        /// Group template looked up by name once at construction and reused for every part.
        /// </summary>
        private readonly GroupDraft _immigrantsDraft;
        public float CurrentCooldown;
        private bool _active;
        private int _cachedImmigrantsCount;

        public ImmigrantsSpawner(GroupsConfig groupsConfig)
        {
            _immigrantsDraft = groupsConfig.GetDraftByName("immigrants");
        }

        public void Initialize()
        {
            _contentStateController = SaveHandler.SaveData.ContentStateController;
            // This flag gates only the countdown; SpawnImmigrants still works while the content is
            // locked.
            _active = _contentStateController.IsContentUnlocked(ContentStateId);
            _contentStateController.OnContentStateChanged += OnContentStateChange;
        }

        public void Dispose()
        {
            _contentStateController.OnContentStateChanged -= OnContentStateChange;
        }

        private void OnContentStateChange(ContentState contentState)
        {
            if (contentState.Id != ContentStateId)
            {
                return;
            }

            _active = contentState.Unlocked;
        }

        public void CustomUpdate()
        {
            // Refreshed even while inactive, so readers always see a current value.
            CitizenshipFlexibilityMultiplier =
                _settings.GetCitizenshipFlexibilityMultiplierForImmigrantsGroups(_citizensController.Citizens.Count);

            if (!_active) return;

            CurrentCooldown -= TimeController.GameplayDeltaTime;

            // The threshold grows more negative as the multiplier drops. With the defaults and a
            // multiplier of 1, counting down from the reset value of 600 to below -1800 takes 2400
            // gameplay seconds; with a multiplier of 0.1 the threshold is -18000.
            if (CurrentCooldown < _settings.CooldownToSpawn / CitizenshipFlexibilityMultiplier)
            {
                LogPrinter.PrintLogEditor($"Spawned Immigrants from without broadcast");
                // The reset happens before SpawnImmigrants, so ExpectedPopulation sees the full
                // cooldown value when it sizes this wave.
                CurrentCooldown = _settings.Cooldown;
                SpawnImmigrants();
            }
        }

        [UsedImplicitly]
        public bool CacheNextImmigrantsCount()
        {
            // LastCachedImmigrantsCount keeps this value after a spawn consumes the cache, so
            // range checks such as IsLastCachedImmigrantsCountInRange still see it.
            _cachedImmigrantsCount = GetImmigrantsToSpawnCount();
            LastCachedImmigrantsCount = _cachedImmigrantsCount;
            return true;
        }

        public string SpawnImmigrants(int immigrantsToSpawnCount = 0)
        {
            // A cached count overrides the argument and is used only once; an argument of zero
            // means a fresh count is computed.
            if (_cachedImmigrantsCount > 0)
            {
                immigrantsToSpawnCount = _cachedImmigrantsCount;
                _cachedImmigrantsCount = 0;
            }
            else if (immigrantsToSpawnCount == 0)
            {
                immigrantsToSpawnCount = GetImmigrantsToSpawnCount();
            }

            var immigrantsSpawnPoint = _spawnSystemController.GetSpawnPointOnMapEdge();
            // A zero or negative count skips the loop, yet an ID is still drawn and returned.
            var immigrantsId = "immigrants_" + _idProvider.GetNextId();

            while (immigrantsToSpawnCount > 0)
            {
                // For example, 23 immigrants become parts of 10, 10 and 3, each placed within 10
                // units of the shared map-edge point on the XZ plane.
                var partCount = immigrantsToSpawnCount > 10 ? 10 : immigrantsToSpawnCount;
                var offset = (Random.insideUnitCircle * 10).ToVector3XZ();
                var server = _groupBuilder.SpawnGroupAt(
                                     immigrantsSpawnPoint + offset,
                                     _immigrantsDraft,
                                     partCount,
                                     ResourceID.None,
                                     0,
                                     null,
                                     Vehicles.VehicleType.None,
                                     true)
                                 .HelpingIds;
                server.Add(immigrantsId);
                immigrantsToSpawnCount -= 10;
            }

            return immigrantsId;
        }

        private int GetImmigrantsToSpawnCount()
        {
            // For example, 200 workers and soldiers, a participation of 0.08 and a coefficient of
            // 1 give 16 expected; the cap is 200 × 0.15 = 30, so 16 spawn.
            return Mathf.CeilToInt(
                Mathf.Min(ExpectedPopulation(), MaxPopulation()));
        }

        private float MaxPopulation()
        {
            return (WorkersController.WorkersCount + SquadsController.SoldiersCount) *
                   _settings.MaxIncrease;
        }

        private float ExpectedPopulation()
        {
            var countedPopulation =
                Mathf.Min(WorkersController.WorkersCount + SquadsController.SoldiersCount, _settings.MaxCitizensCountedAsBaseForImmigrantsSpawner);
            var participationCoefficient =
                Random.Range(_settings.MinPercentagePopulation, _settings.MaxPercentagePopulation);
            // This scales with the cooldown relative to the day length: a positive cooldown
            // enlarges the wave and a negative one shrinks it, and with the default boosters the
            // value is 1 when the cooldown is zero.
            var immigrantsCoefficient = _settings.CdBoosterA * (CurrentCooldown / _gameConfig.dayLengthInSeconds) +
                                        _settings.CdBoosterB;
                                        
            var boosterCoefficient = 1f;

            return countedPopulation * participationCoefficient * immigrantsCoefficient * boosterCoefficient;
        }
    }
}
