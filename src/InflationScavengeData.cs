/*
 * Maps each resource to an ordered list of warehouse-supply thresholds, each paired with a spawn
 * chance. A lookup picks the chance of the first threshold whose maximum exceeds the current
 * quantity.
 */
using System;
using System.Collections.Generic;
using Gameplay.GameResources;
using Sirenix.OdinInspector;
using UnityEngine;

[CreateAssetMenu(menuName = "SELROZO/Economy/InflationScavengeData", fileName = "InflationScavengeData")]
public class InflationScavengeData : SerializedScriptableObject
{
    [SerializeField] private Dictionary<ResourceID, InflationResourceTresholds> resourcesTresholds = new ();
    
    public bool TryGetResourceInflationData(ResourceID resourceType, out InflationResourceTresholds resourceTresholds)
    {
        // A missing resource returns false with a default thresholds value.
        if (resourcesTresholds.ContainsKey(resourceType))
        {
            resourceTresholds = resourcesTresholds[resourceType];
            return true;
        }
        
        resourceTresholds = default;
        return false;
    }
}

[Serializable]
public struct InflationResourceTresholds
{
    [SerializeField] private ResourceID resourceType;
    [SerializeField] private List<InflationTreshold> tresholds;
    
    public ResourceID ResourceType => resourceType;

    /// <summary>
    /// Thresholds are scanned in list order, so they must be ascending to get banded results.
    /// Example with (100, 0.8) and (500, 0.3): a quantity of 50 gives 0.8, 100 gives 0.3, and 600
    /// gives 0.
    /// </summary>
    public float GetSpawnChanceByResourceQuantity(float resourceQuantity)
    {
        for (int i = 0; i < tresholds.Count; i++)
        {
            // The comparison is strict, so a quantity equal to the maximum falls through to the
            // next band.
            if (tresholds[i].WarehouseSupplyMax > resourceQuantity)
            {
                return tresholds[i].SpawnChance;
            }
        }
        // This is reached when the quantity meets or exceeds every maximum, or when the list is
        // empty.
        return 0;
    }
}

[Serializable]
public struct InflationTreshold
{
    public readonly int WarehouseSupplyMax;
    public readonly float SpawnChance;
    
    public InflationTreshold(int warehouseSupplyMax, float spawnChance)
    {
        WarehouseSupplyMax = warehouseSupplyMax;
        SpawnChance = spawnChance;
    }
}
