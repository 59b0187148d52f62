/*
 * Holds one building-menu section that Unity serializes: a section id and a list of placeable
 * object drafts. It offers access by index and a lookup by building id.
 */
using System;
using System.Collections.Generic;
using JutsuGamesConfig.Runtime;
using TileMapSystemCamera.Input;
using UnityEngine;

namespace BuildingMenu
{
    [Serializable]
    public class BuildingMenuSection
    {
        [SerializeField] private string sectionId;
        [SerializeField] private List<PlaceableObjectDraft> placeableObjects;
        
        public string SectionId => sectionId;
        public int PlaceableObjectCount => placeableObjects.Count;

        public BuildingMenuSection(string buildingSectionId)
        {
            sectionId = buildingSectionId;
        }

        /// <summary>
        /// Copies the reference to the other section's list, so both sections share one list and
        /// any change to it shows in both.
        /// </summary>
        public BuildingMenuSection(BuildingMenuSection buildingMenuSection)
        {
            sectionId = buildingMenuSection.sectionId;
            placeableObjects = buildingMenuSection.placeableObjects;
        }

        public PlaceableObjectDraft GetPlaceableObject(int index)
        {
            return placeableObjects[index];
        }

        /// <summary>
        /// Scans the list in order and stops at the first draft whose Id matches, so an empty list
        /// gives false.
        /// </summary>
        public bool ContainsBuilding(string buildingId)
        {
            for (int i = 0; i < placeableObjects.Count; i++)
            {
                if (placeableObjects[i].Id == buildingId)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
