/*
 * Holds the game's catalogue of placeable object drafts and building menu sections as one editor
 * asset, and answers lookups over them: all drafts, drafts of one type, one draft by ID, and
 * whether a building appears in a menu. Initialize calls MyInit on every draft. The static
 * Instance stays null until MarkAsInstance is called. Sprites for abandoned buildings are chosen
 * in two steps: abandonedScaleInformer picks a scale type from the building's height and surface,
 * and abandonedSprites maps that scale type to a sprite.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using MapEssentials.Temp;
using ModestTree;
using Sirenix.OdinInspector;
using UnityEngine;
using Zenject;

namespace Data.Building
{
    /// <summary>
    /// Derives from Odin's serialized ScriptableObject so the Dictionary field below can be
    /// serialized. When bound as a Zenject IInitializable, its Initialize is called by the
    /// container.
    /// </summary>
    public class BuildingsDatas : SerializedScriptableObject, IInitializable
    {
        [SerializeField] private List<PlaceableObjectDraft> allBuildingsDatas;
        [SerializeField] private List<BuildingMenu.BuildingMenuSection> buildingMenuSections;

        /// <summary>
        /// Keyed by scale type. GetSpriteForAbandonedBuilding throws KeyNotFoundException for a
        /// scale type with no entry.
        /// </summary>
        [SerializeField]
        private Dictionary<BuildingScaleType, Sprite> abandonedSprites = new Dictionary<BuildingScaleType, Sprite>();

        [SerializeField] private ScriptableObjectScripts.Buildings.AbandonedScaleInformer abandonedScaleInformer;

        /// <summary>
        /// Set only by MarkAsInstance, and null until then.
        /// </summary>
        [UsedImplicitly] private static BuildingsDatas _instance;
        public const string HeadquarterID = "bld_hq";
        public const string AbandonedID = "bld_abandoned";
        public const string ResearchCenter = "bld_research_center";
        public const string AbandonedNonInteractableID = "bld_abandond_non_interactable";
        public int BuildingMenuSectionCount => buildingMenuSections.Count;

        public IReadOnlyList<BuildingMenu.BuildingMenuSection> BuildingMenuSections => buildingMenuSections;


        public static BuildingsDatas Instance => _instance;

        /// <summary>
        /// Editor-only check that runs when the asset changes. The list must contain drafts whose
        /// IDs equal HeadquarterID and AbandonedID exactly, with case counted.
        /// </summary>
        private void OnValidate()
        {
            Assert.IsEqual(allBuildingsDatas.Exists(x => x.Id == HeadquarterID), true);
            Assert.IsEqual(allBuildingsDatas.Exists(x => x.Id == AbandonedID), true);
        }

        /// <summary>
        /// Returns a new list on each call, so callers may add or remove entries without touching
        /// the asset's list. The drafts themselves are shared.
        /// </summary>
        public List<PlaceableObjectDraft> GetAllBuildings()
        {
            List<PlaceableObjectDraft> placementBuildingSetups =
                new List<PlaceableObjectDraft>(allBuildingsDatas.Count);
            foreach (PlaceableObjectDraft placementBuildingSetup in allBuildingsDatas)
            {
                placementBuildingSetups.Add(placementBuildingSetup);
            }

            return placementBuildingSetups;
        }

        /// <summary>
        /// Keeps drafts whose PlaceableObjectType matches exactly, and returns an empty list when
        /// none match.
        /// </summary>
        public List<PlaceableObjectDraft> GetBuildingsByTypes(PlaceableObjectType placeableObjectType)
        {
            List<PlaceableObjectDraft> placementBuildingSetups =
                new List<PlaceableObjectDraft>(allBuildingsDatas.Count);
            foreach (PlaceableObjectDraft placementBuildingSetup in allBuildingsDatas)
            {
                if (placementBuildingSetup.PlaceableObjectType == placeableObjectType)
                {
                    placementBuildingSetups.Add(placementBuildingSetup);
                }
            }

            return placementBuildingSetups;
        }

        /// <summary>
        /// Matches ignoring case, so "BLD_HQ" finds the "bld_hq" draft. Returns the first match,
        /// and throws ArgumentException instead of returning null when none exists.
        /// </summary>
        public PlaceableObjectDraft GetPlaceableObjectDraftById(string id)
        {
            PlaceableObjectDraft foundBuilding =
                allBuildingsDatas.FirstOrDefault(d => d.Id.Equals(id, StringComparison.OrdinalIgnoreCase));

            if (foundBuilding == null)
            {
                throw new ArgumentException("Didn't found placeableObjectDraft with id " + id, nameof(id));
            }

            return foundBuilding;
        }

        public BuildingMenu.BuildingMenuSection GetBuildingMenuSection(int index)
        {
            // Returns a new BuildingMenuSection built from the stored one rather than the stored
            // object. An index outside 0..BuildingMenuSectionCount-1 throws
            // ArgumentOutOfRangeException.
            return new BuildingMenu.BuildingMenuSection(buildingMenuSections[index]);
        }


        public void MarkAsInstance()
        {
            _instance = this;
        }

        public void Initialize()
        {
            foreach (PlaceableObjectDraft placementBuildingSetup in allBuildingsDatas)
            {
                placementBuildingSetup.MyInit();
            }
        }

        public Sprite GetSpriteForAbandonedBuilding(Gameplay.Rebuilding.Structure displayedStructure)
        {
            // The structure is cast with as, so it must be a Building for the scale lookup to
            // work.
            return abandonedSprites[GetBuildingScaleType(displayedStructure as Gameplay.Buildings.Building)];
        }

        /// <summary>
        /// Reads height and surface from the building's raw map data, casts surface to float, and
        /// lets the informer pick the scale type.
        /// </summary>
        public BuildingScaleType GetBuildingScaleType(Gameplay.Buildings.Building building)
        {
            MapOperator.Runtime.Data.ConvertedData.BuildingData data = building.RawBuilding.Data;
            return abandonedScaleInformer.GetBuildingScaleTypeType(data.Height, (float)data.Surface);
        }

        /// <summary>
        /// Returns true as soon as any section contains the ID, and false after checking them all.
        /// </summary>
        public bool IsBuildingInMenu(string buildingID)
        {
            for (int i = 0; i < buildingMenuSections.Count; i++)
            {
                if (buildingMenuSections[i].ContainsBuilding(buildingID))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
