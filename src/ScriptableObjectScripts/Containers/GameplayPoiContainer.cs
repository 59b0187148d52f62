/*
 * Asset that groups OSM tags into gameplay POI groups and serves them to map code through
 * IUsedPoiProvider. Initialize builds a tag-to-group lookup and starts loading each group's icon
 * through Addressables. Get builds the lookup lazily if Initialize was not called, while
 * GetTagsForPoiArchetype and GetGameplayGroup scan the group array in order. Each group's Sprite
 * stays null until its async load completes, and UnloadPoiIcons releases those loads. Two
 * inspector buttons log group data.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Gameplay.ObjectOnMap.POI;
using MapEssentials.Temp;
using MapOperator.Runtime.Data;
using MapOperator.Runtime.Providers.Poi;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using Utilities.Extensions;

namespace ScriptableObjectScripts.Containers
{
    [CreateAssetMenu(menuName = "SELROZO/GameplayPoiContainer", fileName = "GameplayPoiContainer", order = 0)]
    public class GameplayPoiContainer : SerializedScriptableObject, IUsedPoiProvider
    {
        [SerializeField]
        private bool useSameIconFilter;
        
        [SerializeField]
        private GameplayPoiGroup[] Groups;

        public bool UseSameIconFilter => useSameIconFilter;

        private Dictionary<OsmTag, GameplayPoiGroup> _lookUpDictionary;
        
        
        
        public void Initialize()
        {
            CacheLookupDictionary();
            
            LoadPoiIcons();
        }

        public PoiGroup Get(OsmTag osmTag)
        {
            if(_lookUpDictionary == null)
                CacheLookupDictionary();

            // A tag that no group owns gives null; a found group is returned as the base PoiGroup
            // type.
            if(!_lookUpDictionary.ContainsKey(osmTag))
                return null;
            
            return _lookUpDictionary[osmTag];
        }
        
        public List<OsmTag> GetTagsForPoiArchetype(PoiArchetype archetype)
        {
            List<OsmTag> list = new List<OsmTag>();

            // Collects tags from every group with the archetype, so two groups that share an
            // archetype both contribute, in array order.
            for (int i = 0; i < Groups.Length; i++)
            {
                if (Groups[i].Archetype == archetype)
                {
                    list.AddRange(Groups[i].Tags);
                }
            }

            return list;
        }

        public GameplayPoiGroup GetGameplayGroup(PoiArchetype archetype)
        {
            // Unlike the tag list above, this returns only the first group with the archetype, or
            // null if there is none.
            for (int i = 0; i < Groups.Length; i++)
            {
                if (Groups[i].Archetype == archetype)
                {
                    return Groups[i];
                }
            }

            return null;
        }
        
        private void CacheLookupDictionary()
        {
            // Replaces the whole dictionary; a tag listed in two groups, or twice in one group,
            // makes Add throw, so tags must be unique across Groups.
            _lookUpDictionary = new Dictionary<OsmTag, GameplayPoiGroup>();

            foreach (var item in Groups)
                foreach (var tag in item.Tags)
                    _lookUpDictionary.Add(tag, item);

        }
        
        private void LoadPoiIcons()
        {
            foreach (var item in Groups)
                item.LoadSpriteAsset();
        }

        public void UnloadPoiIcons()
        {
            foreach (var item in Groups)
                item.UnloadSpriteAsset();
        }

        [Button("Log Group Info")]
        private void LogGroupInfoByTag(string key, string value)
        {
            var osmTag = new OsmTag(key, value);
            var builder = new StringBuilder();

            // The pattern match both rejects null and casts the base PoiGroup back to the gameplay
            // type.
            if (Get(osmTag) is GameplayPoiGroup group)
            {
                builder.AppendLine($"Group - name:{group.Name} | archetype:{group.Archetype} | index:{Groups.IndexOf(group)}");

                foreach (var item in group.Tags)
                    builder.AppendLine(item.ToString());

                Debug.Log(builder);
                builder.Clear();
            }
            else
            {
                Debug.Log($"Cannot find group with given tag: {osmTag} !");
            }
        }

        [Button("Log archetypes")]
        private void LogArchetypes()
        {
            foreach (var group in Groups)
                Debug.Log($"Archetype: {group.Archetype}");
        }
    }
    
    /// <summary>
    /// Pairs a resource type with an importance value, read-only at runtime.
    /// </summary>
    [Serializable]
    public class PoiResourcesInBuilding
    {
        [SerializeField]
        private Gameplay.GameResources.ResourceID resourceType;
        
        [SerializeField]
        private float resourceImportance;



        public Gameplay.GameResources.ResourceID ResourceType => resourceType;
        public float ResourceImportance => resourceImportance;
    };
    
    [Serializable]
    public class GameplayPoiGroup : PoiGroup
    {
        [SerializeField]
        private PoiArchetype poi_archetype;
        [SerializeField]
        private AssetReferenceSprite SpriteReference;
        
        [SerializeField] 
        private PoiResourcesInBuilding[] resourcesInBuildings;

        /// <summary>
        /// By default amounts range from 0.03 to 0.10 and upper caps from 8 to 13, while the line
        /// function shift is 1 at both ends and so has no spread unless it is changed.
        /// </summary>
        [SerializeField] private float minAmountResources = 0.03f;
        [SerializeField] private float maxAmountResources = 0.10f;
        
        [SerializeField] private float minLineFunctionShift = 1f;
        [SerializeField] private float maxLineFunctionShift = 1f;
        [SerializeField] private int minAmountResourcesUpperCap = 8;
        [SerializeField] private int maxAmountResourcesUpperCap = 13;
        
        private Sprite _sprite;
        private AsyncOperationHandle<Sprite> asyncSpriteLoad;

        public PoiResourcesInBuilding[] ResourcesInBuildings => resourcesInBuildings;
        public Sprite Sprite => _sprite;
        public float MinAmountResources => minAmountResources;
        public float MaxAmountResources => maxAmountResources;
        public float MinLineFunctionShift => minLineFunctionShift;
        public float MaxLineFunctionShift => maxLineFunctionShift;
        public int MinAmountResourcesUpperCap => minAmountResourcesUpperCap;
        public int MaxAmountResourcesUpperCap => maxAmountResourcesUpperCap;
        public PoiArchetype Archetype => poi_archetype;
        /// <summary>
        /// The first tag stands for the whole group; this fails if Tags is empty.
        /// </summary>
        public OsmTag TagSELROZO => Tags[0];
        
        public void LoadSpriteAsset()
        {
            // An unset or invalid reference is skipped, leaving Sprite null and the handle at its
            // default, which UnloadSpriteAsset then ignores.
            if(SpriteReference is null || !SpriteReference.RuntimeKeyIsValid())
                return;
            
            // Each call starts a new load and overwrites the stored handle.
            asyncSpriteLoad = SpriteReference.LoadAssetAsync();
            asyncSpriteLoad.Completed += Load_Completed;
        }

        public void UnloadSpriteAsset()
        {
            // A default handle is not valid, so unloading before any load does nothing.
            if(!asyncSpriteLoad.IsValid())
                return;
            
            // Unsubscribing first keeps a load that is still pending from setting _sprite later;
            // _sprite itself keeps its last loaded value.
            asyncSpriteLoad.Completed -= Load_Completed;
            if(asyncSpriteLoad.IsValid())
                Addressables.Release(asyncSpriteLoad);
        }

        private void Load_Completed(AsyncOperationHandle<Sprite> obj)
        {
            _sprite = obj.Result;
        }
    }
}
