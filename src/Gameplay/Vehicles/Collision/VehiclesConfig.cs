/*
 * Tunable asset for vehicle collisions, HP-based condition states, fuel, refuelling and engine
 * sound; VehicleCollisionHandler reads its collision minimums and debug flag from here.
 */
using JutsuGamesConfig.Runtime;
using MapEssentials;
using UnityEngine;

namespace Gameplay.Vehicles.Collision
{
    [CreateAssetMenu(fileName = "VehiclesConfig", menuName = "Configs/Gameplay/Vehicles/VehiclesConfig")]
    public class VehiclesConfig : Config
    {
        public bool showDebugMessages;
        public float minPushDistance;
        public float minCollisionDamage;
        public float minVelocityLostAfterCollision;
        public float defaultCarMass = 2000;
        
        /// <summary>
        /// HP percentage thresholds, each limited to 1..100 in the inspector.
        /// </summary>
        [Range(1, 100)] public int minimalHpPercentForNormalState = 60;
        [Range(1, 100)] public int minimalHpPercentForDamagedState = 10;
        [Range(0, 1)] public float damagedStateMaxVelocityMultiplier = 0.75f;
        [Range(0, 1)] public float criticalStateMaxVelocityMultiplier = 0.2f;
        
        /// <summary>
        /// The inspector range allows up to 100 here, unlike the other velocity multipliers, which
        /// are kept to 0..1.
        /// </summary>
        [Range(0, 100)] public float criticalStateOnExpeditionMaxVelocityMultiplier = 2;
        
        [SerializeField] [Range(0, 50)] private float noFuelMaxVelocityInKmh = 35f;

        /// <summary>
        /// Returns the stored km/h figure passed through Map.ConvertKphToUps, not the raw km/h
        /// value.
        /// </summary>
        public float NoFuelMaxVelocityInKmh => Map.ConvertKphToUps(noFuelMaxVelocityInKmh);

        [Range(0, 1)] public float startStopTime = 0.7f;
        [Range(2, 5)] public int gearsNumber = 3;
        [Range(0.2f, 1f)] public float minEnginePitch = 0.9f;
        [Range(1f, 1.8f)] public float maxEnginePitch = 1.1f;
        [Range(10f, 200f)] public float refuelRange = 50;
        [Range(0f, 1f)] public float refuelSpeed = .12f;
    }
}
