/*
 * Asset describing which swarms can appear at which aggro levels, along with weight and range
 * tuning values. GetSwarm filters the Swarms list to entries whose aggro range contains the given
 * value and returns one of them at random, or null with a warning when none fits.
 * EvaluationToModifier entries map an evaluation onto a modifier range, and GetSwarmSpawnRadius
 * scales the spawn radius with the number of groups.
 */
using System;
using System.Collections.Generic;
using EventsSystem;
using JetBrains.Annotations;
using JutsuGamesConfig.Runtime;
using MapOperator.Runtime.Utils.Extensions;
using Sirenix.OdinInspector;
using UnityEngine;
using Utilities.Collections;
using Random = UnityEngine.Random;

namespace Gameplay.Units.Spawning
{
    [CreateAssetMenu(menuName = "SELROZO/Config/SwarmConfig", fileName = "SwarmConfig")]
    public class SwarmConfig : Config
    {
        /// <summary>
        /// Exposes a swarm definition and its weight through IWeightItem; the weight defaults to 1.
        /// </summary>
        [Serializable]
        public class WeightSwarmDefinition : IWeightItem<SwarmDefinition>
        {
            public SwarmDefinition SwarmDefinition;

            public SwarmDefinition Item => SwarmDefinition;

            public float Weight => _weight;

            [SerializeField] private float _weight = 1;
        }

        /// <summary>
        /// Exposes an event draft and its weight through IWeightItem; the weight defaults to 1.
        /// </summary>
        [Serializable]
        public class WeightEventDraft : IWeightItem<EventDraft>
        {
            public EventDraft EventDraft;

            public EventDraft Item => EventDraft;

            public float Weight => _weight;

            [SerializeField] private float _weight = 1;
        }
        
        [Serializable]
        public class SwarmData
        {
            /// <summary>
            /// Both bounds are inclusive in GetSwarm; the inspector keeps only the minimum
            /// non-negative.
            /// </summary>
            [Min(0)]
            public float MinAggroPoints;
            public float MaxAggroPoints;

            public List<WeightEventDraft>   AvailableWeightEvents;
            public List<WeightSwarmDefinition> AvailableSwarms;

        }
        
        [Serializable]
        public class EvaluationToModifier
        {
            public Vector2 EvaluationRange;
            public Vector2 AgroPointsModifierRange;

            /// <summary>
            /// Inclusive on both ends.
            /// </summary>
            public bool InRange(float evaluation)
            {
                return EvaluationRange.x <= evaluation && evaluation <= EvaluationRange.y;
            }

            /// <summary>
            /// Maps EvaluationRange linearly onto AgroPointsModifierRange. InverseLerp clamps, so
            /// values outside the range give its ends. With ranges (0, 10) and (0.5, 1.5), an input
            /// of 5 gives 1.0 and 20 gives 1.5.
            /// </summary>
            public float GetModifier(float evaluationDiff)
            {
                return (AgroPointsModifierRange.y - AgroPointsModifierRange.x) * Mathf.InverseLerp(EvaluationRange.x, EvaluationRange.y, evaluationDiff) + AgroPointsModifierRange.x;
            }
        }
        
        /// <summary>
        /// Limited in the inspector to an hour of the day, 0 to 24.
        /// </summary>
        [Range(0, 24)]
        public int           LossesDeltaDecreasesHour = 12;
        public List<SwarmData> Swarms;
        
        public float citizensWeight;
        public float ammoWeight;
        public float weaponsWeight;
        public float defenceStructureWeight;
        public float eCitizensWeight = 1;
        public float eDefenceStructureWeight = 1;
        public float eBuidlingWeight = 1;
        public float startAgroPoints = 50;
        public float squadsWeights;
        public float lossesWeight;
        public List<EvaluationToModifier> EvaluationToModifiers;

        public bool UseEvents = true;
        public bool EvaluationEnabled = false;
        
        /// <summary>
        /// Scratch list reused by every GetSwarm call, so its contents reflect only the latest
        /// call.
        /// </summary>
        private readonly List<SwarmData> _availableSwarmData = new List<SwarmData>();
        
        public float                MinRange               = 50;
        public float                MaxRange               = 200;
        public int                  GroupsForMaxRange      = 20;
        
        /// <summary>
        /// Lerp clamps the fraction, so 0 groups give MinRange and GroupsForMaxRange or more give
        /// MaxRange. With the defaults, 10 groups give 125.
        /// </summary>
        public float GetSwarmSpawnRadius(int groups)
        {
            return Mathf.Lerp(MinRange, MaxRange, groups / (float)GroupsForMaxRange);
        }

        /// <summary>
        /// Returns null, after logging a warning, when no entry's range contains aggroPoints, so
        /// callers must handle null.
        /// </summary>
        [CanBeNull]
        public SwarmData GetSwarm(float aggroPoints)
        {
            FillAvailableSwarmData(aggroPoints);
            if (_availableSwarmData.Count == 0)
            {
                Debug.LogWarning("No swarm data is available");
                return null;
            }
                
            return _availableSwarmData.GetRandom();
        }

        private void FillAvailableSwarmData(float aggroPoints)
        {
            _availableSwarmData.Clear();
            foreach (var swarmData in Swarms)
            {
                if (swarmData.MinAggroPoints <= aggroPoints && swarmData.MaxAggroPoints >= aggroPoints)
                {
                    _availableSwarmData.Add(swarmData);
                }
            }
        }
    }
}
