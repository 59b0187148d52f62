/*
 * Describes one game condition as an editor asset that is written to JSON through the events
 * serializer. conditionType picks the check, and the plain fields give its inputs. For command
 * conditions, ConditionGroups and Objects hold the method calls and searched objects that
 * EventMethodInvoker evaluates. The groups are tried as alternatives, and every call within a
 * group is required.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EventsSystem.EventMethods;
using EventsSystem.EventMethods.Attributes;
using EventsSystem.Objectives;
using Gameplay;
using Gameplay.GameResources;
using Gameplay.InGameResources;
using Gameplay.Research;
using Gameplay.Units;
using JetBrains.Annotations;
using JutsuGamesConfig.Runtime;
using Newtonsoft.Json;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using Zenject;


namespace EventsSystem.Conditions
{
    [CreateAssetMenu(fileName = "Condition", menuName = "EventsSystem/Condition")]
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class Condition : SaveableScriptableObject
    {
        public bool negation;
        public ConditionType conditionType;
        /// <summary>
        /// DefaultValueHandling.Ignore leaves this member out of the JSON when it equals its type's
        /// default.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public EventsSystem.Conditions.ConditionsType.NumericalCondition numericalCondition;
        public ResourceID resourceType;
        public ResearchID research;
        public ConditionsType.SunSystemCondition sunSystemCondition;
        public string missionId;
        public string actionIdToCheck;
        public string buildType;
        public string contentId;

        public EventConditionsGroup[] ConditionGroups;

        [Space(3)] public List<EventObject> Objects;
        
        [Serializable]
        public class EventConditionsGroup
        {
            public EventConditionMethod[] Conditions;
        }

        [Serializable]
        public class EventConditionMethod
        {
            public bool Negation;
            public EventMethodData EventMethodData;

            /// <summary>
            /// Builds the list label: Negation prefixes the method name, and an empty name shows
            /// "Unselected". With Negation set, the string is never empty, so the label is at least
            /// "Negation ".
            /// </summary>
            public string GetElementName()
            {
                string name = Negation
                    ? "Negation " + EventMethodData.Name
                    : EventMethodData.Name;
                
                return string.IsNullOrEmpty(name) ? "Unselected" : name;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            directoryToSaveScriptableObj = EventsSystemSerializer.ConditionPathScriptableObjects;
        }
        
        /// <summary>
        /// Reading this property runs the check with a reset. For a non-numerical type, that read
        /// clears numericalCondition through reflection.
        /// </summary>
        private bool IsNumericalWithFieldReset => IsNumericalType(nameof(numericalCondition));

        private bool IsNumericalType(string fieldNameToReset = null)
        {
            // default(ConditionType) counts as numerical, so an asset with an unset type keeps its
            // numerical settings.
            bool isNumerical = conditionType is 
                default(ConditionType) or 
                ConditionType.Day or
                ConditionType.SquadCount or 
                ConditionType.ActiveObjectivesCount or
                ConditionType.PercentOfAvailableWorkers or
                ConditionType.AvailableWorkersCount or
                ConditionType.HasResource;

            if (!isNumerical && fieldNameToReset != null)
            {
                ObjectiveTemplate.ResetFieldByReflection(fieldNameToReset, this);
            }

            return isNumerical;
        }

        public static IEnumerable GetBuildTypes => Enum.GetNames(typeof(AppStage));

        public override void OnSave()
        {
            EventsSystemSerializer.SaveConditionToJson(this);
        }
    }
}
