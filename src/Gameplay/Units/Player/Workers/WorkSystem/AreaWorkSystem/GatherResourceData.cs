/*
 * Configurable asset for a gatherable resource source: a base hp value with a random spread, a
 * worker limit and the resources it yields.
 */
using System.Collections.Generic;
using Gameplay.GameResources;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;

namespace Gameplay.Units.Player.Workers.WorkSystem.AreaWorkSystem
{
    [CreateAssetMenu(menuName = "Configs/Gameplay/Economy/AreaWorkResourceSourceConfig",
        fileName = "AreaWorkResourceSourceConfig")]
    public class GatherResourceData : SerializedScriptableObject
    {
        /// <summary>
        /// Rolls anew on every read: with hp 100 and fluctuation 0.2 it returns a value between 80
        /// and 120.
        /// </summary>
        public float Hp => hp + hp * Random.Range(-hpFluctuation, hpFluctuation);
        public int MAXWorkers => maxWorkers;
        [SerializeField] [Range(0,1)] private float hpFluctuation = 0.2f;
        
        [Tooltip("RTS time for getting the resource when only one worker is engaged in work")] 
        [SerializeField] private float hp;
        [FormerlySerializedAs("maxWorkersPerElement")] [SerializeField] private int maxWorkers;
        [UsedImplicitly] public Dictionary<ResourceID, int> GeneratedResources;
    }
}
