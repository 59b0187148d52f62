/*
 * Editable economy config asset holding a starting resource list, serialized inflation-scavenge
 * and resource-panel data, a scavenge space factor and an auto-assign worker cap. It has no logic.
 */
using System.Collections.Generic;
using JutsuGamesConfig.Runtime;
using Gameplay.InGameResources;
using MapOperator.Runtime.Data;
using UnityEngine;

namespace Gameplay
{
    [CreateAssetMenu(menuName = "Configs/Gameplay/Economy", fileName = "EconomyConfig", order = 0)]
    public class EconomyConfig : Config
    {
        public List<ResourceQuantity> startingResources;
        
        /// <summary>
        /// Private so that it is set only in the inspector; other code reads it through the
        /// read-only properties below.
        /// </summary>
        [SerializeField] 
        private InflationScavengeData inflationScavengeData;

        [SerializeField] 
        private ResourcePanelData resourcePanelData;
        
        public InflationScavengeData InflationScavengeData => inflationScavengeData;

        public ResourcePanelData ResourcePanelData => resourcePanelData;

        public float SpaceToScavengePerHundredCubicMeter = 10f;

        public int maxAutoAssignWorkers = 10;

    }
}
