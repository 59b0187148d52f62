/*
 * Runs the deconstruction of one building. Initialize sizes the debris count, worker count and
 * duration from the building's surface and height. SetDeconstructionProgress then maps progress
 * from 0 to 1 onto staged effects: restoring inner navigation, removing decorations, fading the
 * roof through a shader property, lowering the ruin walls, and growing and shrinking debris.
 * Debris spawned during the work is tracked in a list and dropped when it shrinks away, is
 * destroyed elsewhere, or deconstruction finishes. The class also decides whether a building
 * starts the game as a ruin, and can demolish it at once by scattering the full debris set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gameplay;
using Gameplay.Buildings;
using Gameplay.ObjectOnMap;
using Gameplay.Rebuilding.StateMachine;
using Gameplay.Units.Workers;
using Gameplay.Units.Workers.WorkSystem.Works;
using MapOperator.Runtime.Data;
using MapOperator.Runtime.Data.ConvertedData.Interfaces;
using MapOperator.Runtime.Utils.Extensions;
using Unity.Mathematics;
using UnityEngine;
using Zenject;
using Utilities;
using Utilities.Extensions;
using MapOperator.Runtime.Generators;

namespace MapEssentials.Temp
{
    public class BuildingDestruction : MonoBehaviour
    {
        /// <summary>
        /// Shader property IDs resolved once and shared by all instances, for use with
        /// Material.SetFloat.
        /// </summary>
        public static readonly int RoofOpacity = Shader.PropertyToID("_RoofOpacity");
        public static readonly int RuinsHeight = Shader.PropertyToID("_RuinsHeight");
        public static readonly int BuildingHeight = Shader.PropertyToID("_BuildingHeight");

        private Map _map;
        private DebrisGeneratorData _debrisGeneratorData;
        private Building _building;
        private BuildingDestructionConfig _deconstructionConfig;
        /// <summary>
        /// Debris spawned while deconstruction runs; DestroyDebris removes entries by index.
        /// </summary>
        private readonly List<Debris> _spawnedDebris = new List<Debris>();
        private int _howManyDebris;
        private int _countMaxWorkers;
        private float _deconstructionTime;
        private bool _entrancesBuildingPartDestroy;
        /// <summary>
        /// Progress value at which the next deconstruction debris spawns; each spawn moves it
        /// forward.
        /// </summary>
        private float _nextDebrisProgressThreshold;
        private Debris.Factory _debrisFactory;
        private bool _isDeconstructionPaused;
        private bool _deconstructionStarted;
        private bool _decorationsDeconstructed;
        private bool _roofDeconstructed;
        private bool _navigationRestored;
        private bool _deletingBuildingStart;
        private bool _isDemolished;

        /// <summary>
        /// All thresholds are fractions of deconstruction progress, which runs from 0 to 1.
        /// </summary>
        private const float DecorationsDeconstructionThreshold = 0.05f;
        private const float RoofStartDeconstructThreshold = 0.05f;
        private const float RoofEndDeconstructThreshold = 0.2f;
        public const float InnerNavigationRestoreThreshold = 0.25f;
        private const float WallsFinishedDeconstructionThreshold = 0.85f;
        private const float MinDebrisGrowth = 0.25f;
        private const float MinWallHeight = 0.02f;

        public bool IsDeconstructing => _deconstructionStarted && !_isDeconstructionPaused;
        public bool IsDeconstructionStarted => _deconstructionStarted;
        public bool CanNavigateInside => _navigationRestored;

        [Inject]
        public void Constructor(Debris.Factory debrisFactory, Building building,
            BuildingDestructionConfig deconstructionConfig, Map map, DebrisGeneratorData debrisGeneratorData)
        {
            _debrisFactory = debrisFactory;
            _deconstructionConfig = deconstructionConfig;
            _building = building;
            _isDeconstructionPaused = false;
            _map = map;
            _debrisGeneratorData = debrisGeneratorData;
        }

        /// <summary>
        /// Must run after Constructor has injected the config and building, and before the getters
        /// or progress updates are used.
        /// </summary>
        public void Initialize()
        {
            // default debri values
            _howManyDebris = Mathf.RoundToInt(_deconstructionConfig.debrisPer100m3OfBuilding *
                                              _building.RawBuilding.Data.Surface *
                                              _building.RawBuilding.Data.Height);
            // Clamping keeps at least one debris even for zero volume, and caps large buildings at
            // the configured maximum. For example, 0.01 per unit with surface 200 and height 10
            // gives 20.
            _howManyDebris = Mathf.Clamp(_howManyDebris, 1, _deconstructionConfig.maxDebriPerBuilding);
            // Works out to the growth threshold divided by the debris count; with 20 debris and a
            // threshold of 0.5, the first spawn is at 0.025.
            _nextDebrisProgressThreshold =
                (1f / (_howManyDebris / _deconstructionConfig.debrisGrowthProgressThreshold));

            _countMaxWorkers = (int) Mathf.Ceil(_deconstructionConfig.deconstructWorkersPer100m3OfBuilding *
                                                _building.RawBuilding.Data.Surface *
                                                _building.RawBuilding.Data.Height);
            // The duration uses the worker count before the minimum is applied, so raising workers
            // to the minimum does not change the time.
            _deconstructionTime = _building.Draft.DeconstructTimeGTS * _countMaxWorkers;
            _countMaxWorkers = Mathf.Max(_countMaxWorkers, _deconstructionConfig.minNumberOfWorkers);
        }

        public int GetMaxWorkers()
        {
            return _countMaxWorkers;
        }

        public float GetDeconstructionTime()
        {
            return _deconstructionTime;
        }

        public void CancelDeconstruction()
        {
            // Clears only the started flag; the pause flag and stage flags such as roof or
            // navigation stay as they are.
            _deconstructionStarted = false;
        }

        public void PauseDeconstruction()
        {
            _isDeconstructionPaused = true;
        }

        public void UnpauseDeconstruction()
        {
            _isDeconstructionPaused = false;
        }

        /// <summary>
        /// Skips if the building is already demolished or an immediate demolition has begun;
        /// otherwise switches the state machine to Demolishing and scatters the full debris set.
        /// </summary>
        public void DestroyImmediately()
        {
            if (WasStartDestructionDemolishBurn())
            {
                return;
            }

            _building.StateMachine.ChangeTo(StructureStateType.Demolishing, false);
            _deletingBuildingStart = true;
            CreateDebris();
        }

        public void StartDeconstruction()
        {
            // Repeated calls are ignored, so starting twice does not reset anything.
            if (_deconstructionStarted)
            {
                return;
            }

            _deconstructionStarted = true;
        }

        public void SetDeconstructionProgress(float progress)
        {
            // Snaps progress down to steps of 0.05, so 0.137 becomes 0.10 and stage effects change
            // only at those steps.
            progress = Mathf.FloorToInt(progress * 20) / 20f;
            // Navigation is restored once, the first time progress reaches 0.25.
            if (progress >= InnerNavigationRestoreThreshold && !_navigationRestored)
            {
                _navigationRestored = true;
                _building.RestoreNavigation();
            }

            if (progress >= DecorationsDeconstructionThreshold && !_decorationsDeconstructed)
            {
                _building.DestroyDecorations();
                _decorationsDeconstructed = true;
            }

            if (progress >= RoofStartDeconstructThreshold && !_roofDeconstructed)
            {
                // Fades roof opacity linearly from 1 at 0.05 to 0 at 0.2: 0.10 gives about 0.67
                // and 0.15 about 0.33.
                float shaderValue = 1f - (progress / (RoofEndDeconstructThreshold - RoofStartDeconstructThreshold) -
                                          RoofStartDeconstructThreshold /
                                          (RoofEndDeconstructThreshold - RoofStartDeconstructThreshold));
                _building.MeshRenderer.material.SetFloat(RoofOpacity, shaderValue);
                if (progress >= RoofEndDeconstructThreshold)
                {
                    _roofDeconstructed = true;
                }
            }

            // Iterates backwards because DestroyDebris removes the current index from the list.
            for (int i = _spawnedDebris.Count - 1; i >= 0; i--)
            {
                // going down
                if (progress <= _deconstructionConfig.debrisGrowthProgressThreshold)
                {
                    // Up to the growth threshold, debris grows in proportion to progress; a false
                    // return from SetGrowthProgress stops tracking it.
                    if (!_spawnedDebris[i]
                        .SetGrowthProgress(progress / _deconstructionConfig.debrisGrowthProgressThreshold))
                    {
                        DestroyDebris(i);
                    }
                }
                // Scaling hight down
                else
                {
                    // Past the threshold, growth shrinks linearly and is clamped to 0.25 to 1.
                    // With a threshold of 0.5, progress 0.75 gives 0.5.
                    if (!_spawnedDebris[i].SetGrowthProgress(Mathf.Clamp(1f -
                            (progress - _deconstructionConfig.debrisGrowthProgressThreshold) /
                            (1f - _deconstructionConfig.debrisGrowthProgressThreshold), MinDebrisGrowth, 1f)))
                    {
                        DestroyDebris(i);
                    }
                    else if (_spawnedDebris[i].transform.localScale.y <= MinWallHeight)
                    {
                        DestroyDebris(i);
                    }
                }
            }

            // going down
            if (progress <= _deconstructionConfig.debrisGrowthProgressThreshold &&
                progress >= _nextDebrisProgressThreshold)
            {
                CreateDebrisForDeconstructionWork(_deconstructionConfig.debriMaxScale, progress);
            }

            if (_roofDeconstructed)
            {
                // Once the roof is gone, ruin height falls from 1 toward 0 at 0.85 progress: 0.425
                // gives 0.5, and anything from 0.85 up gives 0.
                _building.MeshRenderer.material.SetFloat(RuinsHeight,
                    Mathf.Clamp01(1 - progress / WallsFinishedDeconstructionThreshold));
            }
        }

        /// <summary>
        /// Ends any gather work attached to the debris, unhooks the destroyed handler, and drops
        /// the debris from the tracked list; the debris object itself is not destroyed here.
        /// </summary>
        private void DestroyDebris(int index)
        {
            var work = _spawnedDebris[index].GetWork() as GatherResourcesWork;
            if (work != null)
            {
                work.GatheringDone(false);
                work.MarkDone();
            }

            _spawnedDebris[index].OnDestroyedGatherable -= DeconstructionDebrisDestroyed;
            _spawnedDebris.RemoveAt(index);
        }

        public void FinishDeconstruction()
        {
            // Marking demolished also makes later DestroyImmediately calls return early.
            _isDemolished = true;
            _deconstructionStarted = false;

            // make sure there is no leftover debri
            for (var i = _spawnedDebris.Count - 1; i >= 0; i--)
            {
                DestroyDebris(i);
            }
        }

        /// <summary>
        /// True once the building is demolished or an immediate demolition has started.
        /// </summary>
        public bool WasStartDestructionDemolishBurn()
        {
            if (_isDemolished)
            {
                return true;
            }

            if (_deletingBuildingStart)
            {
                return true;
            }

            return false;
        }

        public bool ShouldBeDestroyed()
        {
            // Never marks ruins while a save is about to load.
            if (SaveHandler.MarkedToLoadSave)
            {
                return false;
            }

            // Ruin or construction tags force a ruin before any of the exclusions below are
            // checked.
            if (_building.RawBuilding.Data.Tags.ContainsOsmTag("custom", "ruin") ||
                _building.RawBuilding.Data.Tags.ContainsOsmTag("building", "construction"))
            {
                return true;
            }

            for (int i = 0; i < _deconstructionConfig.notRuinTags.Length; i++)
            {
                if (_building.RawBuilding.Data.Tags.ContainsOsmTag(_deconstructionConfig.notRuinTags[i]))
                {
                    return false;
                }
            }

            if (_deconstructionConfig.notRuinOsmIds.Contains(_building.RawBuilding.Data.OsmId))
            {
                return false;
            }

            // Buildings with points of interest on them should not decay
            if (_building.RawBuilding.PointsOfInterest.Count > 0)
            {
                return false;
            }

            // Maps with fewer buildings than the configured minimum get no starting ruins.
            var countData = _map.Data.Buildings.Count;
            if (countData < _deconstructionConfig.minNumberOfBuildingsNeededToMakeRuins)
            {
                return false;
            }

            // Check if this building should be static make ruin from start
            var random = ((IOsmData) _building.RawBuilding.Data).GetRandom();
            random.state += (uint) Mathf.Abs(_deconstructionConfig.seedRuinRandom);
            // NextInt(100) returns 0 to 99 and the test is inclusive, so a chance of 10 accepts 11
            // of the 100 rolls.
            if (random.NextInt(100) <= _deconstructionConfig.chanceToBuildingRuinOnStartGame)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Places the full debris count at random points inside the foundation polygon, using the
        /// building's own random source.
        /// </summary>
        private void CreateDebris()
        {
            var random = _building.GetRandom();
            var points =
                _building.RawBuilding.Data.UnitySpacePosition.FoundationPolygon.GetRandomPointsInside(_howManyDebris,
                    random);
            foreach (var point in points)
            {
                // Before the map finishes generating, positions are queued in the generator data
                // instead of spawning objects.
                if (!_map.Generated)
                {
                    _debrisGeneratorData.Add(point.ToVector3XZ());
                }
                else
                {
                    // Spawned as non-decoration, so the factory records each piece in map data and
                    // registers it as gatherable.
                    _debrisFactory.Create(point.ToVector3XZ(), false);
                }
            }
        }

        // Debri is created on certain degradation progress
        // Function is created when deconstruction is already in progress
        private void CreateDebrisForDeconstructionWork(float initialScale, float currentProgress)
        {
            // No debris spawns during work until the map is generated.
            if (!_map.Generated)
            {
                return;
            }

            // Later spawns are spaced 1 / debris count apart; with 20 debris the next points after
            // 0.025 are 0.075, 0.125 and so on.
            _nextDebrisProgressThreshold += 1f / _howManyDebris;
            var randomPoint = _building.RawBuilding.Data.UnitySpacePosition.FoundationPolygon
                .GetRandomPointInside(Unity.Mathematics.Random.CreateFromIndex((uint) UnityEngine.Random.Range(0f, 4294967295f)))
                .ToVector3XZ();
            // Spawned as decoration, so the factory neither stores it in map data nor registers it
            // as gatherable.
            var debris = _debrisFactory.Create(randomPoint, true);
            debris.Init(initialScale);
            debris.SetGrowthProgress(currentProgress, true);
            // Gathering stays disabled while the piece grows and shrinks with progress.
            debris.GatheringDisable = true;
            debris.OnDestroyedGatherable += DeconstructionDebrisDestroyed;
            _spawnedDebris.Add(debris);
        }

        /// <summary>
        /// Runs when tracked debris is destroyed elsewhere, so the list never holds a destroyed
        /// piece.
        /// </summary>
        private void DeconstructionDebrisDestroyed(GatherableObject gatherableObject)
        {
            if (gatherableObject is Debris debris)
            {
                debris.OnDestroyedGatherable -= DeconstructionDebrisDestroyed;
                _spawnedDebris.Remove(debris);
            }
        }
    }
}
