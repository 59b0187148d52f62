/*
 * Holds a serializable description of what to search for. It names the pool through SearchType,
 * gives a SelectOption, lists enum filters with their parameter fields, and adds reflection-based
 * Conditions. The parameter fields (ID, Type, Fraction, MarkerID, StateType and PoiGroup) matter
 * only when the matching enum filter is listed, and the Condition* properties report which filters
 * are listed. GetSearchType maps the search kind to the runtime type being searched, and the
 * attribute on Conditions references it by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EventsSystem.EventMethods;
using EventsSystem.EventMethods.Attributes;
using Gameplay.Buildings;
using Gameplay.Rebuilding.Farmlands;
using Gameplay.Rebuilding.Towers;
using Gameplay.Rebuilding.Walls;
using Gameplay.Units;
using JetBrains.Annotations;
using MapOperator.Runtime.MapObjects;
using MapOperator.Runtime.Utils.Extensions;
using Vehicle = Gameplay.Vehicles.Vehicle;
using Building = Gameplay.Buildings.Building;

namespace Gameplay.ObjectsSearching
{
    
    [Serializable]
    public class BaseObjectSearchSpecification
    {
        public SearchType SearchType;
        public SelectOption SelectOption;
        public SearchConditions[] SearchConditions;
        [EventMethodInvokerType(nameof(GetSearchType))]
        public EventMethodData[] Conditions;
        /// <summary>
        /// This is read only when SpecificId is among SearchConditions. Each of the other parameter
        /// fields below pairs with its own filter in the same way.
        /// </summary>
        public string ID;
        public string Type;
        
        public Fraction Fraction;
        public string MarkerID;
        public global::Core.States.StateType StateType;
        public string PoiGroup;
        public bool ConditionSpecificId => ContainsCondition(Gameplay.ObjectsSearching.SearchConditions.SpecificId);
        public bool ConditionSpecificType => ContainsCondition(Gameplay.ObjectsSearching.SearchConditions.SpecificType);
        public bool ConditionSpecificFraction => ContainsCondition(Gameplay.ObjectsSearching.SearchConditions.SpecificFraction);
        public bool ConditionSpecificMarker => ContainsCondition(Gameplay.ObjectsSearching.SearchConditions.SpecificMarker);
        public bool ConditionSpecificState => ContainsCondition(Gameplay.ObjectsSearching.SearchConditions.SpecificState);
        public bool ConditionHasPoi => ContainsCondition(Gameplay.ObjectsSearching.SearchConditions.ContainsPoiGroup);

        public bool ContainsCondition(SearchConditions condition)
        {
            // A null filter array means no filters, so every check here reports false.
            return SearchConditions != null && SearchConditions.Any(c => c == condition);
        }

        public Type GetSearchType()
        {
            switch (SearchType)
            {
                // Squads and groups both resolve to Group, and all three building searches resolve
                // to Building, so their conditions are offered against the same type.
                case SearchType.Squad:
                case SearchType.Group:
                    return typeof(Group);
                case SearchType.Building:
                case SearchType.BuildingInSquadRange:
                case SearchType.AdaptedBuilding:
                    return typeof(Building);
                case SearchType.Farm:
                    return typeof(Farmland);
                case SearchType.Wall:
                    return typeof(Wall);
                case SearchType.Tower:
                    return typeof(Tower);
                case SearchType.Vehicle:
                    return typeof(Vehicle);
                case SearchType.EventMarker:
                    return typeof(EventsSystem.EventMarker);
                case SearchType.Land:
                    return typeof(Controllers.LandsContainer.Land);
                case SearchType.DetectableObjectsInSquadRange:
                    return typeof(CollisionDetections.DetectableObject);
                default:
                    // A SearchType without an entry here throws, so a new enum value needs a case
                    // added.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private IEnumerable<SearchConditions> AvailableEnums()
        {
            var values = Enum.GetValues(typeof(SearchConditions));
            
            foreach (var value in values)
            {
                yield return (SearchConditions) value;
            }
        }
    }
}
