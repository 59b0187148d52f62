/*
 * Decides how strong the next enemy swarm should be and keeps track of the swarms that exist. When
 * evaluation is off, the aggro score is computed fresh from citizens, ammo, weapons, towers,
 * gates, squads and recent citizen losses. When evaluation is on, the score is carried over from
 * the last spawn and scaled by how much the zone grew or shrank since a swarm was last destroyed.
 * SpawnSwarm passes the score to the config to choose a swarm tier, then either starts a weighted
 * random event draft or builds a swarm of virtual groups on an edge tile of the available
 * expedition area. The losses counter, the carried score, the zone snapshot and the live swarms
 * are all saved and restored by Load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Controllers;
using Controllers.CharacterLogic;
using Controllers.Time;
using EventsSystem;
using Expedition;
using GameCustomization;
using Gameplay;
using Gameplay.GameResources;
using Gameplay.Rebuilding.Gates;
using Gameplay.Rebuilding.Towers;
using Gameplay.Stats;
using Gameplay.Units;
using Gameplay.Units.Characters;
using Gameplay.Units.Enemy;
using Gameplay.Units.Swarms;
using Gameplay.Units.Virtual;
using JetBrains.Annotations;
using MapOperator.Runtime.Utils.Extensions;
using Serialization;
using Serialization.Data;
using UnityEngine;
using Utilities;
using Utilities.Collections;
using Utilities.Extensions;
using Zenject;

namespace Gameplay.Units.Spawning
{
    [UsedImplicitly]
    public class SwarmSpawner : SerializableType
    {
        [Inject] private EventsSystemController _eventsSystemController;
        [Inject] private StockroomsController _stockroomsController;
        [Inject] private TowersController _towersController;
        [Inject] private GatesController _gatesController;
        [Inject] private SquadsController _squadsController;


        [Inject] private ZoneStatsProvider _zoneStatsProvider;

        [Inject] private Swarm.Factory _swarmFactory;

        [Inject] private VirtualGroupsController _virtualGroupsController;
        [Inject] private GroupsController _groupsController;
        [Inject] private IdProvider _idProvider;
        [Inject] private ExpeditionGridController _controller;

        [Inject] private GameCustomize _gameCustomize;

        /// <summary>
        /// Reused for every event draw and cleared before each one, so a spawn does not build a new
        /// list.
        /// </summary>
        private readonly WeightedList<EventDraft> _swarmsWeightedList = new WeightedList<EventDraft>();

        private readonly WeightedList<SwarmDefinition> _swarmsBuffer = new WeightedList<SwarmDefinition>();


        private readonly CitizensController _citizensController;
        private readonly TimeController _timeController;

        private readonly List<Swarm> _swarms = new List<Swarm>();

        private readonly SwarmConfig _config;

        /// <summary>
        /// Adds one per removed citizen and is lowered once a day. It never goes below zero and is
        /// subtracted from the computed aggro score.
        /// </summary>
        private float _lossesDelta;
        /// <summary>
        /// Starts at the configured start value. It is read and overwritten only when evaluation is
        /// enabled, so in that mode the score compounds from one spawn to the next.
        /// </summary>
        private float _agroPoints;
        /// <summary>
        /// Taken whenever a swarm is destroyed. While it still equals the default value, SpawnSwarm
        /// skips the modifier entirely.
        /// </summary>
        private ZoneStats _previousZoneStats;

        public SwarmSpawner(CitizensController citizensController, TimeController timeController, SwarmConfig config)
        {
            _citizensController = citizensController;
            _timeController = timeController;
            _config = config;
            // Losses counted from construction onward are overwritten by Load when a save is
            // restored.
            _citizensController.OnCitizenRemoved += OnCitizenRemoved;
            _timeController.OnHourChanged += OnHourChanged;
            _agroPoints = _config.startAgroPoints;
        }

        /// <summary>
        /// Compares the given snapshot with the current zone stats. Each count difference is
        /// divided by the current count, so growth is relative to the zone's present size. For
        /// example, 12 citizens now against 8 before gives 4 / 12 ≈ 0.33. The weighted sum of the
        /// three ratios is checked against the configured ranges, and the first range that contains
        /// it supplies the modifier. If no range matches, the result is 0.
        /// </summary>
        public float GetAgroPointsModifer(ZoneStats stats)
        {
            LogPrinter.PrintLogEditor("Previous Zone States \n " + stats.ToString());
            var currentZoneStats = _zoneStatsProvider.Get();
            LogPrinter.PrintLogEditor("Current Zone States \n " + currentZoneStats.ToString());
            var citizensDiff = currentZoneStats.CitizensCount - stats.CitizensCount;
            var buildCountDiff = currentZoneStats.BuildingCount - stats.BuildingCount;
            var defenseStructureCountDiff = (currentZoneStats.TowerCount - stats.TowerCount) +
                                            (currentZoneStats.GateCount - stats.GateCount) +
                                            (currentZoneStats.WallCount - stats.WallCount);
            // The floor of 1 avoids division by zero. With no citizens left, the ratio is the raw
            // difference, so 0 now against 3 before gives -3.
            float citizensRatio = citizensDiff / (float)Mathf.Max(currentZoneStats.CitizensCount, 1);
            float buildingRatio = buildCountDiff / (float)Mathf.Max(currentZoneStats.BuildingCount, 1);
            float defenseStructureRatio = defenseStructureCountDiff / (float)Mathf.Max(currentZoneStats.WallCount + currentZoneStats.GateCount + currentZoneStats.TowerCount, 1);
            var evaluationDiff = citizensRatio * _config.eCitizensWeight + buildingRatio * _config.eBuidlingWeight + defenseStructureRatio * _config.eDefenceStructureWeight;
            LogPrinter.PrintLogEditor($"Swarm evaluation diff : {evaluationDiff}");
            // Ranges are tested in list order, so the earlier entry wins if two ranges overlap.
            foreach (var evaluationToModifier in _config.EvaluationToModifiers)
            {
                if (evaluationToModifier.InRange(evaluationDiff))
                {
                    var modifier = evaluationToModifier.GetModifier(evaluationDiff);
                    LogPrinter.PrintLogEditor($"Aggro Points Modifer : {modifier}");
                    return modifier;
                }
            }
            LogPrinter.PrintLogEditor("Aggro Points Modifer : 0");
            return 0f;
        }

        private void OnCitizenRemoved(bool isChild)
        {
            // The child flag is ignored, and every removal counts as one loss.
            _lossesDelta++;
        }

        private void OnHourChanged()
        {
            // The decay runs once per in-game day, at the configured hour only.
            if (TimeController.HourInt != _config.LossesDeltaDecreasesHour)
            {
                return;
            }

            // Removes 10% of the current citizen count. With 30 citizens, a delta of 5 becomes 5 −
            // 3 = 2. With 60 citizens it would be −1, which the clamp raises to 0.
            _lossesDelta -= _citizensController.Citizens.Count * 0.1f;
            _lossesDelta = Mathf.Clamp(_lossesDelta, 0, float.MaxValue);
        }
        public void SpawnSwarm()
        {
            LogPrinter.PrintLog("Spawned Swarm - " + TimeController.GetTimeSpanAsText());
            float aggroPoints = GetAggroPoints();
            LogPrinter.PrintLogEditor($"Aggro Points Before Modifer {aggroPoints}");
            // Stays 0 unless evaluation is enabled and a swarm has been destroyed since start or
            // load.
            float modifier = 0;
            if (_config.EvaluationEnabled)
            {
                if (!_previousZoneStats.Equals(default(ZoneStats)))
                {
                    modifier = GetAgroPointsModifer(_previousZoneStats);
                } 
            }
            // Only a positive modifier, meaning the zone grew, is scaled by the horde size
            // setting. A negative one is applied unscaled.
            if (modifier>0)
            {
                modifier *= _gameCustomize.HordeSizeMultiplier;
            }
            LogPrinter.PrintLog($"Aggro Points Modifier {modifier}");
            // For example, 100 points with a modifier of 0.2 gives 120, and a modifier of −0.5
            // gives 50.
            aggroPoints += aggroPoints * modifier;
            if (_config.EvaluationEnabled)
            {
                // Storing the scaled value makes the next GetAggroPoints return it, which is how
                // the score compounds across spawns.
                _agroPoints = aggroPoints;
            }
            
            LogPrinter.PrintLog($"Aggro Points {aggroPoints}");
            LogPrinter.PrintLog($"Losses delta {_lossesDelta}");
            if (_config.UseEvents)
            {
                SpawnSwarmByEvent(aggroPoints);
            }
            else
            {
                SpawnSwarmByDefinition(aggroPoints);
            }
            
        }
        
        private void SpawnSwarmByEvent(float aggroPoints)
        {
            // The config maps the score to a swarm tier. If it returns null, the spawn is skipped
            // without any log.
            var swarm = _config.GetSwarm(aggroPoints);
            if (swarm == null)
            {
                return;
            }
            var availableSwarmEvents = swarm.AvailableWeightEvents;
            if (availableSwarmEvents.Count == 0)
            {
                Debug.LogError("Invalid swarm event");
                return;
            }

            _swarmsWeightedList.Clear();
            for (int i = 0; i < availableSwarmEvents.Count; i++)
            {
                var swarmWeightEvent = availableSwarmEvents[i];

                // The third argument is true only for the last entry added.
                _swarmsWeightedList.Add(swarmWeightEvent.EventDraft, swarmWeightEvent.Weight,
                    i == availableSwarmEvents.Count -1);
            }

            var nextSwarmEvent = _swarmsWeightedList.Next();

            // A null result from Next is treated as a failed draw, and no event is started.
            if (nextSwarmEvent == null)
            {
                Debug.LogError("Invalid swarm event");
                return;
            }
            
            _eventsSystemController.StartEventDraft(nextSwarmEvent);
        }

        /// <summary>
        /// Mirrors SpawnSwarmByEvent, except the weighted pick is a swarm definition that is built
        /// directly instead of started as an event.
        /// </summary>
        private void SpawnSwarmByDefinition(float aggroPoints)
        {
            var swarm = _config.GetSwarm(aggroPoints);
            if (swarm == null)
            {
                return;
            }
            var availableSwarms = swarm.AvailableSwarms;
            if (availableSwarms.Count == 0)
            {
                Debug.LogError("Invalid swarm event");
                return;
            }

            _swarmsBuffer.Clear();
            for (int i = 0; i < availableSwarms.Count; i++)
            {
                var swarmWeightEvent = availableSwarms[i];

                _swarmsBuffer.Add(swarmWeightEvent.Item, swarmWeightEvent.Weight,
                    i == availableSwarms.Count -1);
            }

            var nextSwarm = _swarmsBuffer.Next();

            if (nextSwarm == null)
            {
                Debug.LogError("Invalid swarm event");
                return;
            }
            
            CreateSwarm(nextSwarm.GroupToSpawns);
        }
        
         /// <summary>
         /// An empty array returns null and creates nothing. Otherwise, each entry adds a random
         /// number of virtual groups, and each group gets a random size rounded to a whole number.
         /// For example, an amount of 3 and a size of 4.6 give three groups of 5.
         /// </summary>
         private Swarm CreateSwarm(SwarmDefinition.GroupAmount[] groups)
        {
            if (groups.Length == 0)
            {
                return null;
            }
            var swarm = _swarmFactory.Create(_idProvider.GetNextId());
            var position = GetRandomSwarmPosition();
            swarm.transform.position = position;
            for (int j = 0; j < groups.Length; j++)
            {
                var spawnsAmount = groups[j].Amount.GetRandom();
                for (int k = 0; k < spawnsAmount; k++)
                {
                    swarm.Add(_virtualGroupsController.Create(groups[j].Draft, Mathf.RoundToInt(groups[j].Size.GetRandom())));
                }
            }

            _swarms.Add(swarm);
            // Swarms built here subscribe to zone entry. Swarms restored through
            // CreateSwarm(string) subscribe only to destruction.
            swarm.OnZoneEnter += OnSwarmEnterZone;
            swarm.OnDestroyed += OnSwarmDestroyed;
            return swarm;
        }

         /// <summary>
         /// The first selected squad announces the swarm over the radio. If no squad is selected, a
         /// random squad does it, and nothing is said when there are no squads.
         /// </summary>
         private void OnSwarmEnterZone(Swarm swarm)
         {
             if (_squadsController.SelectedSquads.Count > 0)
             {
                 _squadsController.SelectedSquads[0].Radio.SaySwarmSpawned(swarm);
             }
             else
             {
                 if (_squadsController.Squads.Count > 0)
                 {
                     _squadsController.Squads.GetReadOnlyRandom().Radio.SaySwarmSpawned(swarm);
                 }
             }
         }
         
         /// <summary>
         /// Used by Load to recreate a saved swarm under its saved id. Groups and position are set
         /// by the caller.
         /// </summary>
         public Swarm CreateSwarm(string id)
         {
             var swarm = _swarmFactory.Create(id);
             _swarms.Add(swarm);
             swarm.OnDestroyed += OnSwarmDestroyed;
             return swarm;
         }

         private void OnSwarmDestroyed(GameObject obj)
         {
             // This snapshot becomes the baseline that the next evaluated spawn compares against.
             _previousZoneStats =  _zoneStatsProvider.Get();
             _swarms.Remove(obj.GetComponent<Swarm>());
         }

         public float GetAggroPoints()
         {
             if (_config.EvaluationEnabled)
             {
                 return _agroPoints;
             }
             // For example, 10 citizens with a weight of 2 contribute 20. Losses are subtracted
             // last, so the total can go negative.
             var citizensWeight = _citizensController.Citizens.Count *_config.citizensWeight;
             var ammoWeight = _stockroomsController.GetResourceQuantity(ResourceID.res_ammo) * _config.ammoWeight;
             var weaponsWeight = _stockroomsController.GetWeaponCount() * _config.weaponsWeight;
             var structureWeight = (_towersController.Towers.Count + _gatesController.Gates.Count) * _config.defenceStructureWeight;
             var squadsWeight = _squadsController.Squads.Count * _config.squadsWeights;
             var lossesMalus = _lossesDelta * _config.lossesWeight;
             return citizensWeight + ammoWeight + weaponsWeight + structureWeight + squadsWeight - lossesMalus;
         }

         public Swarm Get(string id)
         {
             // A linear search by id that returns null when no live swarm matches.
             for (int i = 0; i < _swarms.Count; i++)
             {
                 if (_swarms[i].Id == id)
                 {
                     return _swarms[i];
                 }
             }

             return null;
         }

         public override void InitSerializedObjectInfo(OnSaveSignal saveSignal)
         {
             saveSignal.SaveData.SwarmSpawnerSerialized = new SwarmSpawnerSerialized
                 {Swarms = _swarms.Select(s => s.GetSerializedInfo()).ToArray(), LossesDelta = _lossesDelta, AgroPoints = _agroPoints, PreviousZoneStats = _previousZoneStats};
         }

         public override void Load()
         {
             var serialized = SaveHandler.SaveData.SwarmSpawnerSerialized;
             // Each saved group id is looked up first as a virtual group and then as a real group.
             // If any group is real, the swarm is hidden and disabled. Only an all-virtual swarm
             // has its child positions assigned.
             for (int i = 0; i < serialized.Swarms.Length; i++)
             {

                 var swarm = CreateSwarm(serialized.Swarms[i].Id);
                 bool allGroupsVirtual = true;
                 for (int j = 0; j < serialized.Swarms[i].GroupIds.Length; j++)
                 {
                     var groupId = serialized.Swarms[i].GroupIds[j];
                     var virtualGroup = _virtualGroupsController.Get(groupId);
                     if (virtualGroup == null)
                     {
                         // most of time should be virtual group
                         swarm.Add(_groupsController.Get(groupId));
                         allGroupsVirtual = false;
                     }
                     else
                     {
                         swarm.Add(virtualGroup);
                     }
                 }

                 if (!allGroupsVirtual)
                 {
                     swarm.HideAndDisable();
                 }
                 else
                 {
                     swarm.AssignChildPosition();
                 }
             }

             // The counters are restored after the swarms, replacing any losses counted since
             // construction.
             _lossesDelta = serialized.LossesDelta;
             _agroPoints = serialized.AgroPoints;
             _previousZoneStats = serialized.PreviousZoneStats;
         }
         
        /// <summary>
        /// Builds the smallest square around the grid centre that contains every available tile,
        /// then picks a random available tile on that square's border. For example, with the centre
        /// at (10,10) and tiles spanning Tx 7–12 and Ty 9–11, the extents are 3, 2, 1 and 1. The
        /// square then runs from 7 to 13, and only tiles with Tx 7 qualify. The tile that sets the
        /// largest extent always lies on the border, so the candidate list is never empty here.
        /// </summary>
        public Vector3 GetRandomSwarmPosition()
        {
            var availableTiles = _controller.AvailableExpeditionTiles;
            if (availableTiles.Count == 0)
            {
                Debug.LogError("No place to spawn Swarm");
                // With no available tiles, the swarm is placed at the world origin.
                return Vector3.zero;
            }

            var radius = Expedition.ExpeditionGrid.CenterTile.Tx -
                         availableTiles.Min(p => p.Coords.Tx);
            var pointer = availableTiles.Max(p => p.Coords.Tx) - Expedition.ExpeditionGrid.CenterTile.Tx;
            var pointer2 = Expedition.ExpeditionGrid.CenterTile.Ty -
                  availableTiles.Min(p => p.Coords.Ty);
            var pointer3 = availableTiles.Max(p => p.Coords.Ty) - Expedition.ExpeditionGrid.CenterTile.Ty;
            var exactLength = Mathf.Max(radius, Mathf.Max(pointer, Mathf.Max(pointer2, pointer3)));
            var minTx =  Expedition.ExpeditionGrid.CenterTile.Tx - exactLength;
            var maxTx =  Expedition.ExpeditionGrid.CenterTile.Tx + exactLength;
            var minTy =  Expedition.ExpeditionGrid.CenterTile.Ty - exactLength;
            var maxTy =  Expedition.ExpeditionGrid.CenterTile.Ty + exactLength;
            var tilesForSpawn = availableTiles
                .Where(p => p.Coords.Tx == minTx || p.Coords.Tx == maxTx || p.Coords.Ty == minTy ||
                            p.Coords.Ty == maxTy).ToList();
            return tilesForSpawn.GetRandom().Pivot;
        }
    }
}
