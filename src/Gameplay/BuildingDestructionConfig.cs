/*
 * Editable config asset of plain public fields for building deconstruction and ruins. It holds OSM
 * tags and ids, two icons, two dust particle prefabs, debris and worker scaling values, and ruin
 * settings. It has no logic; other code reads the fields.
 */
using JutsuGamesConfig.Runtime;
using MapOperator.Runtime.Data;
using UnityEngine;

namespace Gameplay
{
    [CreateAssetMenu(menuName = "Configs/Gameplay/Deconstruction", fileName = "DeconstructionConfig", order = 0)]
    public class BuildingDestructionConfig : Config
    {
        public OsmTag[] notRuinTags;
        
        public long[] notRuinOsmIds;
        
        public Sprite deconstructionIcon;
        
        public Sprite deadaptationIcon;

        public ParticleSystem buildingDeconstructionDustParticlePrefab;
        
        public ParticleSystem buildingDestructionDustParticlePrefab;
        
        /// <summary>
        /// These initializers are defaults for newly created assets; values saved in an existing
        /// asset replace them.
        /// </summary>
        public float debrisPer100m3OfBuilding = 0.0005f;
        
        public int maxDebriPerBuilding = 100;
        
        public float debriMinScale = 0.2f;
        
        public float debriMaxScale = 1.5f;
        
        public float debrisGrowthProgressThreshold = 0.75f;
        
        public float deconstructWorkersPer100m3OfBuilding = 0.01f;
        
        public int minNumberOfWorkers = 3;

        public int minNumberOfBuildingsNeededToMakeRuins = 2000;

        public float chanceToBuildingRuinOnStartGame = 3f;

        public int seedRuinRandom = 1234;

        public float ruinsHeightMin = 0.4f;
    }
}
