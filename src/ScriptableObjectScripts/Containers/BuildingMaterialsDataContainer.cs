/*
 * Holds building material data: facade probability tables for each building scale, the OSM tags
 * that identify each facade type, and the resources each facade yields on deconstruction.
 * GetFacade walks a building's tag dictionary and, for each tag, tries the primary lookup and then
 * the secondary one, returning the first facade found. Both lookups are built from facadeTags on
 * first use and are never rebuilt afterwards, so later edits to facadeTags are not seen.
 * GetDeconstructionResources returns the resource list of the first entry that matches a facade.
 */
using System;
using System.Collections.Generic;
using Gameplay.Buildings;
using Gameplay.InGameResources;
using MapEssentials.Temp;
using MapOperator.Runtime.Data;
using Sirenix.OdinInspector;
using UnityEngine;



namespace ScriptableObjectScripts.Containers
{
    [CreateAssetMenu(menuName = "SELROZO/BuildingMaterialsData", fileName = "BuildingMaterialsData", order = 0)]
    public class BuildingMaterialsDataContainer : SerializedScriptableObject
    {
        public BuildingScaleFacade[] buildingScaleFacadeProbability;
        public FacadeTags[] facadeTags;
        [LabelText("Resources dropped from destruction per Building (Facade) size")]
        [Unit("10 Cubic Meters")]
        public FacadeResources[] generatedResourcesPer100m3;
        
        public const string BuildingMaterialTag = "building:material";
        public const string BuildingTag = "building";
        
        private Dictionary<OsmTag, FacadeType> _primaryLookUpDictionary;
        private Dictionary<OsmTag, FacadeType> _secondaryLookUpDictionary;
        
        public ResourceQuantity[] GetDeconstructionResources(FacadeType facade)
        {
            for (int i = 0; i < generatedResourcesPer100m3.Length; i++)
            {
                if (generatedResourcesPer100m3[i].Facade == facade)
                    return generatedResourcesPer100m3[i].ResourcesInBuildings;
            }

            // Returns null rather than an empty array when no entry lists the facade.
            return null;
        }
        
        public FacadeType GetFacade(Dictionary<string, string> osmTagDictionary)
        {
            // Primary is tried before secondary for each tag in turn, not across all tags: if tag
            // A matches only a secondary entry and comes before tag B, which matches a primary
            // entry, A's facade wins. Which tag comes first follows the dictionary's enumeration
            // order.
            foreach (var item in osmTagDictionary)
            {
                var tag = new OsmTag(item.Key, item.Value);
                var facade = GetFacadeFromPrimary(tag);

                if (facade != FacadeType.none)
                    return facade;

                facade = GetFacadeFromSecondary(tag);

                if (facade != FacadeType.none)
                    return facade;
            }
            
            return FacadeType.none;
        }

        private FacadeType GetFacadeFromPrimary(OsmTag osmTag)
        {
            if(_primaryLookUpDictionary == null)
                CachePrimaryLookupDictionary();

            // A tag absent from the table maps to FacadeType.none, which GetFacade treats as no
            // match.
            if(!_primaryLookUpDictionary.ContainsKey(osmTag))
                return FacadeType.none;
            
            return _primaryLookUpDictionary[osmTag];
        }
        
        private FacadeType GetFacadeFromSecondary(OsmTag osmTag)
        {
            if(_secondaryLookUpDictionary == null)
                CacheSecondaryLookupDictionary();

            if(!_secondaryLookUpDictionary.ContainsKey(osmTag))
                return FacadeType.none;
            
            return _secondaryLookUpDictionary[osmTag];
        }

        private void CachePrimaryLookupDictionary()
        {
            _primaryLookUpDictionary = new Dictionary<OsmTag, FacadeType>();
            
            // Each primary tag must appear only once across all entries, because a duplicate makes
            // Add throw.
            foreach (var item in facadeTags)
                foreach (var tag in item.PrimaryTags)
                    _primaryLookUpDictionary.Add(tag, item.Facade);
        }

        private void CacheSecondaryLookupDictionary()
        {
            _secondaryLookUpDictionary = new Dictionary<OsmTag, FacadeType>();
            
            // Secondary tags must also be unique among themselves, but they are checked
            // separately, so one tag can be primary for one facade and secondary for another.
            foreach (var item in facadeTags)
                foreach (var tag in item.SecondaryTags)
                    _secondaryLookUpDictionary.Add(tag, item.Facade);
        }

        [System.Serializable]
        public class FacadeResources
        {
            public FacadeType Facade;
            [Unit("10 Cubic Meters")]
            public ResourceQuantity[] ResourcesInBuildings;
        }

        [System.Serializable]
        public class FacadeTags
        {
            public FacadeType Facade;
            public OsmTag[] PrimaryTags;
            public OsmTag[] SecondaryTags;
        }
        
        /// <summary>
        /// Pairs a facade with a chance value; BuildingScaleFacade holds a list of these for each
        /// scale.
        /// </summary>
        [System.Serializable]
        public class FacadeChance
        {
            public FacadeType Facade;
            public float Chance;
        }

        [System.Serializable]
        public class BuildingScaleFacade
        {
            public BuildingScaleType ScaleType;
            public FacadeChance[] FacadeProbability;
        }

    }
}
