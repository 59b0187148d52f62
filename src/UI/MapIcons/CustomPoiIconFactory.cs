/*
 * Builds the map icons for one building that has points of interest and returns them wrapped in a
 * PoisIconContainer. Create asks the POI controller to filter the building's points into groups.
 * With no points or no groups it makes one default icon; with one group it makes one icon; with
 * several groups it spawns a view controller at the building pivot and parents one icon per group
 * under it. Every icon goes through the same setup: prefab instantiation with manual injection,
 * construction, placement, tooltip, a name that may be trimmed, registration with the POI
 * controller and, when the building asks for it, a culling group. Each icon removes itself from
 * the controller when it is destroyed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Configs;
using Controllers;
using Gameplay.ObjectOnMap.POI;
using Gameplay.LevelOfDetail;
using Gameplay.MapLayers;
using MapEssentials.TileCulling;
using MapOperator.Runtime.Data.ConvertedData;
using ScriptableObjectScripts.Containers;
using UnityEngine;
using Zenject;

namespace UI.MapIcons
{
    /// <summary>
    /// Implements Zenject's IFactory so the installer can send PoiIconFactory requests here through
    /// FromFactory.
    /// </summary>
    public class CustomPoiIconFactory : IFactory<IPoiIcon, PoisIconContainer>
    {
        private readonly PoiController _poiController;
        private readonly ViewLayersConfig _viewLayersConfig;
        private readonly PoiGeneratorConfig _poiGeneratorConfig;
        private readonly StructureLabelsController _structureLabelsController;

        /// <summary>
        /// Zenject fills these by field injection after the constructor has run, so they cannot be
        /// used inside the constructor.
        /// </summary>
        [Inject] private readonly ObjectCullingManager _objectCullingManager;
        [Inject] private SignalBus _signalBus;
        [Inject] private OnLodChangeSignal _onLodChangeSignal;

        public CustomPoiIconFactory(PoiGeneratorConfig poiGeneratorConfig,
            StructureLabelsController structureLabelsController, PoiController poiController,
            ViewLayersConfig viewLayersConfig)
        {
            _poiGeneratorConfig = poiGeneratorConfig;
            _structureLabelsController = structureLabelsController;
            _poiController = poiController;
            _viewLayersConfig = viewLayersConfig;
        }
        
        public PoisIconContainer Create(IPoiIcon building)
        {
            return CreatePoiMapIcons(building);
        }

        private PoisIconContainer CreatePoiMapIcons(IPoiIcon building)
        {
            var poiGroups = _poiController.FillterPointsOfInterest(building.PointsOfInterest);

            // An empty point list and a filter result with no groups both fall back to a single
            // default icon with no group.
            if (building.PointsOfInterest.Count == 0 || poiGroups.Count == 0)
            {
                return CreateDefaultMapIcon(building);
            }
                        
            return CreateMultiplePoiMapIcons(building, poiGroups);
        }

        private PoisIconContainer CreateDefaultMapIcon(IPoiIcon building)
        {
            var mapIcon = CreatePoiMapIcon();
            // The default icon goes directly under the POI controller at the pivot. Its group is
            // null, so Initialize gets a null sprite and keeps the prefab's sprite.
            InitializePoiMapIcon(mapIcon, building, _poiController.transform, building.Pivot, null);
            return new PoisIconContainer(new List<PoiMapIcon> {mapIcon});
        }

        private PoisIconContainer CreateMultiplePoiMapIcons(IPoiIcon building, List<GameplayPoiGroup> poiGroups)
        {
            if (poiGroups.Count == 1)
            {
                var mapIcon = CreatePoiMapIcon();
                InitializePoiMapIcon(mapIcon, building, _poiController.transform, building.Pivot, poiGroups[0]);
                return new PoisIconContainer(new List<PoiMapIcon> {mapIcon});
            }
            else
            {
                // With two or more groups, a separate view controller holds the icons. It is moved
                // to the pivot first so that every icon, placed at the controller's position,
                // starts at the pivot too. Only this case hands the controller to the container.
                var poisViewController = _poiController.SpawnPoisViewcontroller(_poiController.transform);
                poisViewController.transform.position = building.Pivot;
            
                var mapIcons = new List<PoiMapIcon>(poiGroups.Count);
            
                for (var i = 0; i < poiGroups.Count; i++)
                {
                    // Adding and then indexing with i works because the list starts empty and
                    // grows by one each pass.
                    mapIcons.Add(CreatePoiMapIcon());
                    InitializePoiMapIcon(mapIcons[i], building, poisViewController.transform, poisViewController.transform.position, poiGroups[i]);
                }
            
                return new PoisIconContainer(mapIcons, poisViewController);
            }
        }

        private PoiMapIcon CreatePoiMapIcon()
        {
            // Instantiate bypasses the container, so Inject is called by hand. This hooks the icon
            // to the signal bus and the LOD signal before any other setup.
            var poiMapIcon = UnityEngine.Object.Instantiate(_poiGeneratorConfig.PoiMapIconPrefab);
            poiMapIcon.Inject(_signalBus, _onLodChangeSignal);
            return poiMapIcon;
        }

        private void InitializePoiMapIcon(PoiMapIcon mapIcon, IPoiIcon building, Transform parent,
            Vector3 initialPosition, GameplayPoiGroup group)
        {
            mapIcon.Construct(_structureLabelsController, building, group);
            mapIcon.Initialize(group?.Sprite, initialPosition, parent);
            mapIcon.SetTooltip();

            TrySetPoiName(mapIcon, building);

            _poiController.AddPoiIcon(mapIcon);

            // Culling registration looks up the group by the icon's world position, so it must
            // come after Initialize has placed the icon.
            if (building.Culling)
            {
                AddToObjectCullingGroup(mapIcon);
            }

            // The callback passes the base icon type, hence the cast. It keeps the controller's
            // icon list in step with icons that have been destroyed.
            mapIcon.OnMapIconDestroyed += x => _poiController.RemovePoiIcon(x as PoiMapIcon);
        }

        private void AddToObjectCullingGroup(PoiMapIcon poiMapIcon)
        {
            // When culled, the whole GameObject is disabled, not just its renderer.
            var cullingObject = new CullingObject(poiMapIcon.gameObject, CullingObject.DisableMode.GameObject);
            var cullingGroup = _objectCullingManager.GetGroupAt(poiMapIcon.transform.position);

            // An icon whose position falls in no culling group is logged and kept out of culling
            // altogether.
            if (cullingGroup == null)
            {
                Debug.LogWarning("Poi map outside map area");
                return;
            }

            cullingGroup.AddObject(cullingObject);
        }

        private void TrySetPoiName(PoiMapIcon icon, IPoiIcon building)
        {
            // Any exception while reading the tags is logged and swallowed, and SetNameText is
            // then skipped for that icon.
            try
            {
                var name = "";
                // Only the first point of interest with a "name" tag supplies the name. If there
                // is none, the name text is set to an empty string.
                var poiData = building.PointsOfInterest.FirstOrDefault(x =>
                    x.Tags != null && x.Tags.ContainsKey("name"));

                if (poiData?.Tags != null)
                {
                    name = poiData.Tags["name"];

                    if (NeedToTrim(name))
                    {
                        name = TrimName(name);
                    }
                }

                icon.SetNameText(name);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        /// <summary>
        /// Drops whole trailing words at the last space until the name fits, then appends "...".
        /// With a limit of 10, "Old Town Market Hall" (20) becomes "Old Town Market" (15), then
        /// "Old Town" (8), then "Old Town...". If a too-long remainder has no space past index 0,
        /// the text is cleared and the result is just "...".
        /// </summary>
        private string TrimName(string name)
        {
            while (NeedToTrim(name))
            {
                var lastSpaceIndex = name.LastIndexOf(" ", StringComparison.Ordinal);
                if (lastSpaceIndex > 0)
                {
                    name = name.Substring(0, lastSpaceIndex);
                }
                else
                {
                    name = string.Empty;
                    break;
                }
            }

            return name + "...";
        }

        private bool NeedToTrim(string name)
        {
            return name.Length > _viewLayersConfig.MaxCharsCountToShow;
        }
    }
}
