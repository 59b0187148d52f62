/*
 * Owns the set of wandering group spawn points on the map. When the first headquarters is adapted,
 * it seeds every tile with a number of points based on that tile's building count and the horde
 * size setting, pushing points away from the headquarters. At each nightfall it counts points per
 * tile and tops up any tile below its minimum by spawning new points on the tile's outer edges.
 * Points created here are tracked in a list and removed when they raise OnDisposed.
 */
using System;
using System.Collections.Generic;
using Controllers;
using Controllers.Time;
using Gameplay.Signals;
using Gameplay.Stats;
using GameCustomization;
using JetBrains.Annotations;
using MapEssentials;
using MapEssentials.Extensions;
using MapOperator.Runtime.Geography.Tiles;
using MapOperator.Runtime.Utils.Extensions;
using MapOperator.Runtime.Utils.Geometry;
using UnityEngine;
using Utilities.Extensions;
using Zenject;
using Random = UnityEngine.Random;

namespace Gameplay.Units.Spawning
{
    [UsedImplicitly]
    public class GroupSpawnPointsController : IDisposable
    {
        [Inject] private GroupSpawningConfig _groupSpawningConfig;
        [Inject] private GroupSpawnPoint.Factory _spawnPointFactory;
        [Inject] private GameCustomize _gameCustomize;
        
        private readonly Map _map;
        
        private readonly List<GroupSpawnPoint> _activeSpawnPoints = new List<GroupSpawnPoint>();
        /// <summary>
        /// Per-tile counts, rebuilt from zero at each nightfall.
        /// </summary>
        private readonly Dictionary<UnityTile, int> _spawnPointsInTile = new Dictionary<UnityTile, int>();
        /// <summary>
        /// Reused buffer that is filled with a tile's edges that have no neighbouring tile.
        /// </summary>
        private readonly List<Segment2> _edges = new List<Segment2>();
        
        public GroupSpawnPointsController(SignalBus signalBus, Map map)
        {
            _map = map;
            
            signalBus.Subscribe<FirstHqAdaptedSignal>(SpawnStartingPoints);
            TimeController.OnTimeOfDayChanged += OnTimeOfDayChanged;
        }

        public void Dispose()
        {
            TimeController.OnTimeOfDayChanged -= OnTimeOfDayChanged;
        }

        private void OnTimeOfDayChanged(TimesOfDayContainer.TimeOfDay timeOfDay)
        {
            if (timeOfDay.TimeOfDayType == TimeOfDayType.Night)
            {
                SpawnPoints();
            }
        }

        /// <summary>
        /// Example: a tile with 250 buildings gets ceil(clamp(2.5, 1, 7)) = 3 points, which a horde
        /// multiplier of 2 turns into 6.
        /// </summary>
        private void SpawnStartingPoints()
        {
            var tileSize = _map.TileSize;
            foreach (var tile in _map.TileGrid)
            {
                var count = _groupSpawningConfig.GetStartingSpawnPointsAmount(_map.TileStats[tile].buildings.count);
                count = Mathf.RoundToInt(count * _gameCustomize.HordeSizeMultiplier);
                
                for (var i = 0; i < count; i++)
                {
                    CreateSpawnPoint(GetPositionOutSideHqRadius(tile.GetRect(tileSize)));
                }
            }
        }

        /// <summary>
        /// Every point made here is tracked and unsubscribed automatically once it disposes itself.
        /// </summary>
        public GroupSpawnPoint CreateSpawnPoint(Vector3 position)
        {
            var spawnPoint = _spawnPointFactory.Create(position);
            _activeSpawnPoints.Add(spawnPoint);
            spawnPoint.OnDisposed += RemoveActiveSpawnPoint;
            return spawnPoint;
        }

        /// <summary>
        /// Used for points restored from a save; the saved info and movement flag are applied after
        /// creation.
        /// </summary>
        public void CreateSpawnPoint(Vector3 position, GroupSerializedInfo groupInfo, bool canMoveDuringDay)
        {
            CreateSpawnPoint(position).SetGroupInfo(groupInfo, canMoveDuringDay);
        }

        private void RemoveActiveSpawnPoint(GroupSpawnPoint spawnPoint)
        {
            _activeSpawnPoints.Remove(spawnPoint);
            spawnPoint.OnDisposed -= RemoveActiveSpawnPoint;
        }

        /// <summary>
        /// Picks a random spot in the rect. If that spot lies within 400 units of the main
        /// headquarters, it is pushed outward along the same line by 1.5 times its offset, so a
        /// point 100 units away ends up 250 away. The result can still be within 400 units and can
        /// fall outside the rect.
        /// </summary>
        private Vector3 GetPositionOutSideHqRadius(Rect rect)
        {
            var pos  = rect.RandomPosition().ToVector3XZ();
            var diff = pos - BuildingsController.MainHeadquarter.Position;
            if (diff.magnitude < 400f)
            {
                pos += diff * 1.5f;
            }

            return pos;
        }

        /// <summary>
        /// Every tile starts at zero. Each active point is then counted in each tile whose rect
        /// contains its XZ position; points that lie in no tile are not counted.
        /// </summary>
        private void SpawnPoints()
        {
            _spawnPointsInTile.Clear();
            foreach (var tile in _map.TileGrid)
            {
                _spawnPointsInTile.Add(tile, 0);
            }
            
            foreach (var spawnPoint in _activeSpawnPoints)
                foreach (var tile in _map.TileGrid)
                    if (tile.GetRect(_map.TileSize).Contains(spawnPoint.transform.position.ToVector2XZ()))
                        _spawnPointsInTile.SafeAddOrIncrease(tile, 1);

            foreach (var tileSpawnPointsCount in _spawnPointsInTile)
            {
                // The required minimum is half the tile's starting amount rounded up, at least
                // StartingMinAmount, then scaled by the horde multiplier. A starting amount of 4
                // with a multiplier of 1.5 gives 2, then 3.
                var requiredSpawnPointsPerTile =
                    _groupSpawningConfig.GetMinSpawnPointsPerTile(
                        _groupSpawningConfig.GetStartingSpawnPointsAmount(_map.TileStats[tileSpawnPointsCount.Key].buildings.count));

                requiredSpawnPointsPerTile =
                    Mathf.RoundToInt(requiredSpawnPointsPerTile * _gameCustomize.HordeSizeMultiplier);
                
                if (tileSpawnPointsCount.Value < requiredSpawnPointsPerTile)
                {
                    // Only tiles with at least one edge lacking a neighbour get new points; other
                    // tiles stay below their minimum.
                    tileSpawnPointsCount.Key.GetEdgesWithoutNeighbour(_map.TileGrid, _map.TileSize, _edges);
                    if (!_edges.IsNullOrEmpty())
                    {
                        var spawnPointsToSpawn = requiredSpawnPointsPerTile - tileSpawnPointsCount.Value;
                        var i                  = 0;
                        // Missing points are spread round-robin over those edges, each at a random
                        // spot along its edge. With 2 edges and 3 missing points, the first edge
                        // gets two.
                        for (var s = 0; s < spawnPointsToSpawn; s++)
                        {
                            CreateSpawnPoint(_edges.GetLooped(i).GetPoint(Random.value).ToVector3XZ());
                            i += 1;
                        }
                    }
                }
            }
        }
    }
}
