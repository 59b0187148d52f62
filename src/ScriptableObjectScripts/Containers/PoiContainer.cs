/*
 * Asset that maps OSM tags to simple POI types, each with a sprite, and to resource settings for
 * each tag. Both lookups scan their list in order with LINQ and return the first match, or null
 * when nothing matches.
 */
using System.Collections.Generic;
using System.Linq;
using MapOperator.Runtime.Data;
using UnityEngine;

namespace ScriptableObjectScripts.Containers
{
    [CreateAssetMenu (fileName = "PoiContainer",  menuName = "SELROZO/POI/PoiContainer")]
    public class PoiContainer : ScriptableObject
    {
        [SerializeField] private List<PoiType> poiTypes = new List<PoiType>();
        
        [SerializeField] private List<OsmTagToResources> osmTagToResources = new List<OsmTagToResources>();

        public const string BuildingMaterialTag = "building:material";
        

        public PoiType GetByTag(OsmTag tag)
        {
            // A tag listed under several types resolves to the earliest of those types in the
            // list.
            return poiTypes.FirstOrDefault(poiType => poiType.ContainsTag(tag));
        }

        public OsmTagToResources GetOsmTagToResources(OsmTag tag)
        {
            return osmTagToResources.FirstOrDefault(poi => poi.Tag.Equals(tag));
        }
    }
    
    [System.Serializable]
    public class PoiType
    {
        [SerializeField] private Sprite spriteReference;
        [SerializeField] private OsmTag[] poiTypeTags;
        
        
        public Sprite Sprite => spriteReference;

        /// <summary>
        /// Sets only the sprite and leaves the tag list unset.
        /// </summary>
        public PoiType(Sprite sprite)
        {
            this.spriteReference = sprite;
        }

        internal bool ContainsTag(OsmTag tag)
        {
            // Matching relies on OsmTag's Equals.
            return poiTypeTags.Any(poiTag => poiTag.Equals(tag));
        }
    }
    
    /// <summary>
    /// Holds the same resource settings that GameplayPoiGroup carries, for a single tag, as public
    /// fields instead of read-only properties.
    /// </summary>
    [System.Serializable]
    public class OsmTagToResources
    {
        [SerializeField] 
        private OsmTag _tag;

        [SerializeField]
        public float minAmountResources;
        [SerializeField]
        public float maxAmountResources;
        
        [SerializeField]
        public float minLineFunctionShift;
        [SerializeField]
        public float maxLineFunctionShift;
        [SerializeField]
        public int minAmountResourcesUpperCap;
        [SerializeField]
        public int maxAmountResourcesUpperCap;
        
        public PoiResourcesInBuilding[] poiResourcesInBuildings;
        
        
        



        public OsmTag Tag => _tag;
    }
}
