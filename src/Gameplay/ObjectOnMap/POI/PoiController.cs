/*
 * Keeps the gameplay POI map icons in step with the view layers and camera zoom, and maps OSM tags
 * of POI data to gameplay POI groups from a serialized container. Icons register through
 * AddPoiIcon and RemovePoiIcon; layer and zoom events then call SetIcon on every registered icon.
 * All tag lookups go through ContainsInGameplayPoiGroup, which asks the container for the tag's
 * group. The container is initialized in Awake and its icons are unloaded on destroy, while the
 * event subscriptions made at injection are undone in OnDestroyExplicitly.
 */
using System.Collections.Generic;
using Cameras;
using Core;
using MapEssentials;
using UnityEngine;
using MapRuntimeData = MapOperator.Runtime.Data;
using UI.MapIcons;
using Zenject;

namespace Gameplay.ObjectOnMap.POI
{
    public class PoiController : ExtendedMonoBehavior
    {
        /// <summary>
        /// Exposed as-is through CreatedPoiIcons, so callers share this list rather than a copy.
        /// </summary>
        private readonly List<PoiMapIcon> _createdPoiIcons = new ();
        
        [SerializeField]
        private ScriptableObjectScripts.Containers.GameplayPoiContainer poiContainer;

        private PoisViewController.Factory _factory;
        private Gameplay.MapLayers.ViewLayersController _viewLayersController;
        
        public List<PoiMapIcon> CreatedPoiIcons => _createdPoiIcons;

        private void Awake()
        {
            poiContainer.Initialize();
        }
        
        /// <summary>
        /// Subscribes to GameCamera.Active, so an active camera must exist when injection runs.
        /// </summary>
        [Inject]
        public void Constructor(Gameplay.MapLayers.ViewLayersController viewLayersController, PoisViewController.Factory factory)
        {
            _factory = factory;
            _viewLayersController = viewLayersController;
            _viewLayersController.OnLayersUpdated += OnLayersChange;
            GameCamera.Active.OnZoomChange += OnZoomChange;
        }

        public void AddPoiIcon(PoiMapIcon poiIcon)
        {
            _createdPoiIcons.Add(poiIcon);
            // The new icon is set at once from the current layers and zoom, since refreshes only
            // happen on later changes.
            poiIcon.SetIcon(Gameplay.MapLayers.ViewLayersController.ViewLayersData, GameCamera.Active.Zoom);
        }
        
        public void RemovePoiIcon(PoiMapIcon poiIcon)
        {
            _createdPoiIcons.Remove(poiIcon);
        }
        
        protected override void OnDestroy()
        {
            poiContainer.UnloadPoiIcons();
            base.OnDestroy();
        }
        
        protected override void OnDestroyExplicitly()
        {
            _viewLayersController.OnLayersUpdated -= OnLayersChange;
            // The active camera can be null at teardown, so its unsubscribe is guarded.
            if (GameCamera.Active != null)
            {
                GameCamera.Active.OnZoomChange -= OnZoomChange;
            }
        }

        private void OnLayersChange(Gameplay.MapLayers.ViewLayersData layersData)
        {
            RefreshPoiIcons(layersData, GameCamera.Active.Zoom);
        }

        private void OnZoomChange(float zoom)
        {
            RefreshPoiIcons(Gameplay.MapLayers.ViewLayersController.ViewLayersData, zoom);
        }

        private void RefreshPoiIcons(Gameplay.MapLayers.ViewLayersData layersData, float zoom)
        {
            // SetIcon must not add or remove icons here, because changing a List during foreach
            // throws.
            foreach (var poiIcon in _createdPoiIcons)
            {
                poiIcon.SetIcon(layersData, zoom);
            }
        }

        /// <summary>
        /// Collects a group for every tag of every point that has one, so one point can add several
        /// entries. With UseSameIconFilter on, a group whose sprite was already collected is
        /// skipped: two points tagged for groups sharing a sprite yield one entry. Empty input
        /// gives an empty list.
        /// </summary>
        public List<ScriptableObjectScripts.Containers.GameplayPoiGroup> FillterPointsOfInterest(List<MapRuntimeData.ConvertedData.PoiData> poiData)
        {
            var poiPoints = new List<ScriptableObjectScripts.Containers.GameplayPoiGroup>();
            var poiSprites = new List<Sprite>();
            
            foreach (var point in poiData)
            {
                foreach (var tag in point.Tags)
                {
                    if (ContainsInGameplayPoiGroup(new MapRuntimeData.OsmTag(tag.Key, tag.Value), out var gameplayPoiGroup))
                    {
                        if (poiContainer.UseSameIconFilter && poiSprites.Contains(gameplayPoiGroup.Sprite)) continue;
                        
                        poiSprites.Add(gameplayPoiGroup.Sprite);
                        poiPoints.Add(gameplayPoiGroup);
                    }
                }
            }
            
            return poiPoints;
        }

        public bool TryGetGameplayPoiGroup(MapRuntimeData.ConvertedData.PoiData poiData,
            out ScriptableObjectScripts.Containers.GameplayPoiGroup gameplayPoiGroup)
        {
            gameplayPoiGroup = null;
            
            // Null data or null tags yield false; otherwise the first tag with a group wins.
            if (poiData?.Tags == null)
            {
                return false;
            }
            
            foreach (var pointTag in poiData.Tags)
            {
                var osmTag = new MapRuntimeData.OsmTag(pointTag.Key, pointTag.Value);
                if (ContainsInGameplayPoiGroup(osmTag, out gameplayPoiGroup))
                {
                    return true;
                }
            }
            
            return false;
        }
        
        private bool ContainsInGameplayPoiGroup(MapRuntimeData.OsmTag osmTag, out ScriptableObjectScripts.Containers.GameplayPoiGroup gameplayPoiGroup)
        {
            // The as cast turns a container entry that is not a GameplayPoiGroup into null, which
            // counts as no match.
            gameplayPoiGroup = poiContainer.Get(osmTag) as ScriptableObjectScripts.Containers.GameplayPoiGroup;
            
            if (gameplayPoiGroup == null)
            {
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Same first-match lookup as TryGetGameplayPoiGroup, routed through
        /// TryGetPoiTagToResourcesInBuilding; poiData and its Tags are dereferenced directly and
        /// must be non-null.
        /// </summary>
        public bool TryGetPoiGameplayGroup(MapRuntimeData.ConvertedData.PoiData poiData,
            out ScriptableObjectScripts.Containers.GameplayPoiGroup gameplayPoiGroup)
        {
            gameplayPoiGroup = null; 
            foreach (var pointTag in poiData.Tags)
            {
                if (TryGetPoiTagToResourcesInBuilding(new MapRuntimeData.OsmTag(pointTag.Key, pointTag.Value),
                    out gameplayPoiGroup))
                {
                    return true;
                }
            }
            
            return false;
        }
        
        public bool TryGetPoiTagToResourcesInBuilding(MapRuntimeData.OsmTag osmTag,
            out ScriptableObjectScripts.Containers.GameplayPoiGroup gameplayPoiGroup)
        {
            return ContainsInGameplayPoiGroup(osmTag, out gameplayPoiGroup);
        }
        
        public PoisViewController SpawnPoisViewcontroller(Transform parent)
        {
            var poisViewController = _factory.Create();
            // SetParent keeps the world position, since no worldPositionStays argument is passed.
            poisViewController.transform.SetParent(parent);
            return poisViewController;
        }
    }
}
