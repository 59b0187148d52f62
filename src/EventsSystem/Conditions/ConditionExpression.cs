/*
 * Holds one term of a condition expression: the Condition assets to be met, the ids saved in their
 * place, and the operator that joins the term to the previous one. SaveConditions validates the
 * list, rebuilds conditionIds from it and saves each condition to JSON. It returns false on the
 * first problem.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using JutsuGamesConfig.Runtime;
using Newtonsoft.Json;
using UnityEngine;

namespace EventsSystem.Conditions
{
    [Serializable]
    public class ConditionExpression
    {
        /// <summary>
        /// Left out of the JSON. conditionIds is the saved form, rebuilt on every SaveConditions.
        /// </summary>
        [JsonIgnore]
        public List<Condition> conditionsToMet =  new List<Condition>();
        public string[] conditionIds;
        [SerializeField, HideInInspector]
        private bool isFirstElement;

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public MathOperator mathOperator;

        public void ResetState()
        {
            isFirstElement = false;
        }
        
        /// <summary>
        /// Marks this term as first and forces its operator to And, so the leading term always
        /// carries a fixed operator.
        /// </summary>
        public void SetAsAFirst()
        {
            isFirstElement = true;
            mathOperator = MathOperator.And;
        }

        public bool SaveConditions()
        {
            if (!ValidateConditions())
            {
                return false;
            }
            
            int iterationCount = conditionsToMet.Count;
            conditionIds = new string[iterationCount];
            for (int i = 0; i < iterationCount; i++)
            {
                if (conditionsToMet[i] == null)
                {
                    Debug.LogError($"Condition with index {i} is null!");
                    return false;
                }
                
                conditionIds[i] = conditionsToMet[i].Id;
                EventsSystemSerializer.SaveConditionToJson(conditionsToMet[i]);
            }
            return true;
        }

        /// <summary>
        /// Rejects a null list, any null entry and any entry whose id is null or empty. An empty
        /// list passes, so SaveConditions then writes an empty conditionIds.
        /// </summary>
        private bool ValidateConditions()
        {
            if (conditionsToMet == null)
            {
                Debug.LogError($"Some conditions are null or empty!");
                return false;
            }

            for (int i = 0; i < conditionsToMet.Count; i++)
            {
                if (conditionsToMet[i] == null || conditionsToMet[i].IsIdNullOrEmpty())
                {
                    Debug.LogError($"Invalid conditions");
                    return false;
                }
            }

            return true;
        }
    }
}
