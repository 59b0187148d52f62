/*
 * Asset listing the resources generated when buildings are destroyed: a default list, plus entries
 * that tie sets of OSM tags to resource quantities. The default list's inspector title reads
 * "Default" only when the rendering config flag MakeBuildingsWithMaterialSeparately is set, and is
 * otherwise left empty.
 */
using System.Collections.Generic;
using Gameplay.InGameResources;
using MapOperator.Runtime.Data;
using Sirenix.OdinInspector;
using UnityEngine;

namespace ScriptableObjectScripts.Containers
{
    [CreateAssetMenu(menuName = "SELROZO/BuildingDestructionResources", fileName = "BuildingDestructionResources", order = 0)]
    public class BuildingDestructionResourcesContainer : SerializedScriptableObject
    {
        [Title("@MapOperator.Runtime.Configs.MapRuntimeConfigs.RenderingConfig.MakeBuildingsWithMaterialSeparately ? \"Default\": null")]
        public List<ResourceQuantity> defaultGeneratedResourcesPer100m3;
        public BuildingDestructionResources[] generatedResourcesPer100m3;
        
        [System.Serializable]
        public class BuildingDestructionResources
        {
            public OsmTag[] Tags;
            [Unit("10 Cubic Meters")]
            public ResourceQuantity[] ResourcesInBuildings;
        }
    }

}
