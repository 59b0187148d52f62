/*
 * Saves a structure repair work. It has the same timers and dictionary handling as the build
 * snapshot, plus PreviousProgress and StartHealthDiff. TotalCost and UsedResources are written
 * only as JSON strings. After loading, DeserializeDictionaries has to run before those two
 * properties hold anything.
 */
using System.Collections.Generic;
using Gameplay.GameResources;
using Gameplay.Units.Player.Workers.WorkSystem;
using Gameplay.Units.Workers.WorkSystem.Works;
using Newtonsoft.Json;

public class RepairStructureWorkSerializedInfo : WorkSerializedInfo
{
    /// <summary>
    /// These two have no JsonProperty, so they are skipped on save and load. The constructor does
    /// not set them either; only DeserializeDictionaries fills them.
    /// </summary>
    public Dictionary<ResourceID, int> TotalCost { get; private set; }
    public Dictionary<ResourceID, int> UsedResources { get; private set; }

    [JsonProperty] public SerializedStructureWithInteraction StructureInfo { get; private set; }
    [JsonProperty] public float TimeConstructing { get; private set; }
    [JsonProperty] public float TimeToConstruct { get; private set; }
    [JsonProperty] public float CurrentResourceTime { get; private set; }
    [JsonProperty] public float ConsumeResourceTime { get; private set; }
    /// <summary>
    /// Copied exactly as the live repair work holds it; nothing here computes or checks it.
    /// </summary>
    [JsonProperty] public float PreviousProgress { get; private set; }
    [JsonProperty] public float StartHealthDiff { get; private set; }
    
    [JsonProperty] private string _totalCostJson;
    [JsonProperty] private string _usedResourcesJson;
    
    public RepairStructureWorkSerializedInfo()
    {
    }
    
    /// <summary>
    /// Progress is taken by the base constructor before these lines copy the repair timers.
    /// </summary>
    public RepairStructureWorkSerializedInfo(RepairStructureWork repairStructureWork) : base(repairStructureWork)
    {
        TimeConstructing = repairStructureWork.TimeConstructing;
        TimeToConstruct = repairStructureWork.TimeToConstruct;
        CurrentResourceTime = repairStructureWork.CurrentResourceTime;
        ConsumeResourceTime = repairStructureWork.ConsumeResourceTime;
        PreviousProgress = repairStructureWork.PreviousProgress;
        StartHealthDiff = repairStructureWork.StartHealthDiff;
        
        // Each dictionary becomes one JSON string. A null dictionary becomes the text "null" and
        // comes back as null.
        _totalCostJson = SerializeResourceDictionary(repairStructureWork.TotalCost);
        _usedResourcesJson = SerializeResourceDictionary(repairStructureWork.UsedResources);
        
        StructureInfo = new SerializedStructureWithInteraction(repairStructureWork.Structure);
    }
    
    /// <summary>
    /// Must be called after the JSON reader has filled the private string fields, or both
    /// dictionaries stay null. A string that is itself null leaves its property unchanged.
    /// </summary>
    public void DeserializeDictionaries()
    {
        if (_totalCostJson != null)
        {
            TotalCost = JsonConvert.DeserializeObject<Dictionary<ResourceID, int>>(_totalCostJson);
        }

        if (_usedResourcesJson != null)
        {
            UsedResources = JsonConvert.DeserializeObject<Dictionary<ResourceID, int>>(_usedResourcesJson);
        }
    }
    
    private string SerializeResourceDictionary(Dictionary<ResourceID, int> resourceDictionary)
    {
        return JsonConvert.SerializeObject(resourceDictionary);
    }
}
