/*
 * Designer asset describing one gatherable resource source and producing the
 * GatherResourcesWork.Data for it. The worker cap passes through unchanged, and the gather time is
 * randomised on each call around the configured base. GeneratedResources is flattened into a
 * ResourceAmount array.
 */
using System;
using System.Collections.Generic;
using Gameplay.GameResources;
using Gameplay.Notifications;
using Gameplay.Units.Player.Workers.WorkSystem.AreaWorkSystem;
using Gameplay.Units.Workers.WorkSystem.Works;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;


namespace Gameplay.Units.Workers.WorkSystem.AreaWorkSystem
{
    [CreateAssetMenu(menuName = "Configs/Gameplay/Economy/AreaWorkResourceSourceConfig", fileName = "AreaWorkResourceSourceConfig")]
    public class GatherResourceData : SerializedScriptableObject
    {
        [SerializeField, Tooltip("RTS time for getting the resource when only one worker is engaged in work")]
        private float hp;

        [SerializeField, FormerlySerializedAs("maxWorkersPerElement")]
        private int maxWorkers;

        [UsedImplicitly] public Dictionary<ResourceID, int> GeneratedResources;
        /// <summary>
        /// Random on every read: with hp 10 and fluctuation 0.2 the result lies between 8 and 12.
        /// </summary>
        public float Hp => hp + hp * UnityEngine.Random.Range(-hpFluctuation, hpFluctuation);
        public int MAXWorkers => maxWorkers;
        [SerializeField, Range(0f, 1f)] private float hpFluctuation = 0.2f;

        public GatherResourcesWork.Data GetWorkData()
        {
            var data = new GatherResourcesWork.Data()
            {
                MaxWorkers = MAXWorkers,
                TimeToGather = Hp,
                ResourceToDrop = new ResourceAmount[GeneratedResources.Count]
            };

            var index = 0;
            // Array order follows dictionary enumeration; an empty dictionary yields an empty
            // array.
            foreach (var generatedResource in GeneratedResources)
            {
                data.ResourceToDrop[index] = new ResourceAmount()
                {
                    ResourceID = generatedResource.Key,
                    Quantity = generatedResource.Value
                };
                index++;
            }

            return data;
        }
    }
}
