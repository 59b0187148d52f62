/*
 * Serializable production recipe: an id, a cost list, a profit list and a base cycle time, each
 * adjusted by modifiers that count only when their content id is unlocked in
 * SaveData.ContentStateController. Time modifiers multiply together, while resource modifiers add
 * to each part's amount. Cost and profit are returned as ResourceData pairs looked up through
 * ResourcesDataContainer.Instance, and cost is also returned as an integer dictionary keyed by
 * ResourceID. Every method reads save state on each call, so results change as content unlocks.
 */
using System.Collections.Generic;
using Data.Resorces;
using Gameplay.GameResources;
using UnityEngine;
using UnityEngine.Serialization;
using static SaveHandler;

[System.Serializable]
public class ProductionData
{
    public string Id => id;
    
    [SerializeField] private string id;

    public List<ProductionDataPart> cost;
    
    [Tooltip("Production time in GTS, for production cycle, to end")]
    [FormerlySerializedAs("productionInGTS")] public float totalProductionTime;

    public List<ModificatorDataPart> TimeModificators;

    public List<ProductionDataPart> profit;

    /// <summary>
    /// Multiplies the values of unlocked time modifiers into one factor. For example, a base of 100
    /// with unlocked values 0.8 and 0.5 gives 0.4 * 100 = 40; with none unlocked, the full time is
    /// returned.
    /// </summary>
    public float GetProductionTime()
    {
        var allReducedTimePercent = 1f;
        for (var i = 0; i < TimeModificators.Count; i++)
        {
            if (SaveData.ContentStateController.IsContentUnlocked(TimeModificators[i].Id))
                allReducedTimePercent *= TimeModificators[i].Value;
        }

        return allReducedTimePercent * totalProductionTime;
    }

    /// <summary>
    /// Per-resource cost of one cycle, keyed by resource type: base amount plus unlocked modifier
    /// values, as in the cost pairs.
    /// </summary>
    public Dictionary<ResourceID, int> GetCycleCost()
    {
        return FillCycleCost();
    }

    /// <summary>
    /// Produces one pair per profit entry, in list order. For example, amount 10 with unlocked
    /// modifiers +2 and +3 gives 15.
    /// </summary>
    public List<KeyValuePair<ResourceData, float>> GetProfitPairs()
    {
        var toReturn = new List<KeyValuePair<ResourceData, float>>();
        var resourcesContainer = ResourcesDataContainer.Instance;
        float allModificatorsIncome;
        
        foreach (var p in profit)
        {
            var resourceData = resourcesContainer.GetResourceDataByType(p.type);
            allModificatorsIncome = 0f;
            
            for (var i = 0; i < p.resourceModificators.Count; i++)
            {
                if (SaveData.ContentStateController.IsContentUnlocked(p.resourceModificators[i].Id))
                    allModificatorsIncome += p.resourceModificators[i].Value;
            }
            
            toReturn.Add(new KeyValuePair<ResourceData, float>(resourceData,  p.amount + allModificatorsIncome));
        } 
        return toReturn;
    }

    /// <summary>
    /// Applies the same summing as GetProfitPairs to the cost entries.
    /// </summary>
    public List<KeyValuePair<ResourceData, float>> GetCostPairs()
    {
        var toReturn = new List<KeyValuePair<ResourceData, float>>();
        var resourcesContainer = ResourcesDataContainer.Instance;
        float allModificatorsIncome;

        foreach (var p in cost)
        {
            var resourceData = resourcesContainer.GetResourceDataByType(p.type);
            allModificatorsIncome = 0f;

            for (var i = 0; i < p.resourceModificators.Count; i++)
            {
                if (SaveData.ContentStateController.IsContentUnlocked(p.resourceModificators[i].Id))
                    allModificatorsIncome += p.resourceModificators[i].Value;
            }

            toReturn.Add(new KeyValuePair<ResourceData, float>(resourceData, p.amount + allModificatorsIncome));
        }

        return toReturn;
    }
    
    /// <summary>
    /// The int cast truncates amounts toward zero, so 10 + 2.7 becomes 12. Dictionary.Add throws
    /// ArgumentException if two cost parts share a resource type.
    /// </summary>
    private Dictionary<ResourceID, int> FillCycleCost()
    {
        float allModificatorsIncome;
        var totalCost = new Dictionary<ResourceID, int>();
        foreach (var p in cost)
        {
            allModificatorsIncome = 0f;
            for (var i = 0; i < p.resourceModificators.Count; i++)
            {
                if (SaveData.ContentStateController.IsContentUnlocked(p.resourceModificators[i].Id))
                    allModificatorsIncome += p.resourceModificators[i].Value;
            }
            
            totalCost.Add(p.type, (int)(p.amount + allModificatorsIncome));
        }

        return totalCost;
    }
}
