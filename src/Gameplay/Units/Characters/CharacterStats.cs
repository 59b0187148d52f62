/*
 * Serializable base stats for a character draft. View ranges are stored as Meter values and
 * converted to world units on each read using the map's metric units. Speed and acceleration are
 * set in kilometres per hour within 1 to 220. The accuracy and damage multipliers default to 1.
 */
using System;
using MapOperator.Runtime.Utils.Extensions;
using MapOperator.Runtime.Utils.Metrics;
using MapEssentials;
using UnityEngine;

namespace Gameplay.Units.Characters
{
    [Serializable]
    public class CharacterStats
    {
        public float DayViewRange => _dayViewRange.AsWorldUnits(Map.MetricUnits);
        public float NightViewRange => _nightViewRange.AsWorldUnits(Map.MetricUnits);

        public float HealthPoints => _healthPoints;


        public float Speed => _speed;
        public float Acceleration => _acceleration;
        public float AccuracyModifier => _accuracyModifier;
        public float DamageModifer => _damageModifier;
        
        [SerializeField]
        private Meter _dayViewRange;

        [SerializeField]
        private Meter _nightViewRange;

        [SerializeField]
        private float _healthPoints;
        
        [Range(1f, 220f), Tooltip("Value is in kph")]
        [SerializeField] 
        private float _speed;
        
        [Range(1f, 220f), Tooltip("Value is in kph")]
        [SerializeField] 
        private float _acceleration;
        [SerializeField]
        private float _accuracyModifier = 1f;
        
        [SerializeField]
        private float _damageModifier = 1f;

        /// <summary>
        /// Code-built stats get speed 60 and acceleration 10. The accuracy and damage modifiers
        /// keep their initializer value of 1.
        /// </summary>
        public CharacterStats(Meter dayViewRange, Meter nightViewRange, float healthPoints)
        {
            _dayViewRange = dayViewRange;
            _nightViewRange = nightViewRange;
            _healthPoints = healthPoints;
            _speed = 60;
            _acceleration = 10f;
        }
    }
}
