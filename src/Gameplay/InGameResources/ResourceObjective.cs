/*
 * ResourceQuantity pairs a resource type with an amount and is serialized through Json.NET.
 * ResourceObjective extends it with a progress counter that is kept out of JSON and hidden in the
 * Inspector. Progress grows only for a matching type, and CheckCondition reports whether it has
 * reached value.
 */
using Gameplay.GameResources;
using Newtonsoft.Json;
using UnityEngine;

namespace Gameplay.InGameResources
{
    [System.Serializable]
    public class ResourceObjective : ResourceQuantity
    {
        [JsonIgnore]
        [HideInInspector]
        public float state;

        public bool CheckCondition()
        {
            return state >= value;
        }

        public bool TryUpdateQuantityState(ResourceID resourceID, float quantity)
        {
            if (resourceType == resourceID)
            {
                state += quantity;
                return true;
            }

            return false;
        }
    }

    [System.Serializable]
    public class ResourceQuantity
    {
        [JsonProperty]
        public ResourceID resourceType;
        [JsonProperty]
        public float value;

        public ResourceQuantity()
        {

        }

        public ResourceQuantity(ResourceID resourceKey, float resourceValue)
        {
            resourceType = resourceKey;
            value = resourceValue;
        }
    }
}
