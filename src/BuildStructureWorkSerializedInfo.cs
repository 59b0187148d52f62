/*
 * Turns a structure-building work into a JSON-ready snapshot. The timers and the structure info
 * are copied straight into attributed properties. The two resource dictionaries are first packed
 * into JSON strings, and those strings are what get written. After the snapshot is read back,
 * DeserializeDictionaries must be called to rebuild TotalCost and UsedResources; until then both
 * stay null.
 */
using System.Collections.Generic;
using Gameplay.GameResources;
using Gameplay.Units.Player.Workers.WorkSystem;
using Gameplay.Units.Workers.WorkSystem.Works;
using Newtonsoft.Json;

public class BuildStructureWorkSerializedInfo : WorkSerializedInfo
{
    [JsonProperty] public SerializedStructureWithInteraction StructureInfo { get; private set; }
    [JsonProperty] public float TimeConstructing { get; private set; }
    [JsonProperty] public float TimeToConstruct { get; private set; }
    [JsonProperty]
    public float CurrentResourceTime { get; private set; }

    [JsonProperty] public float ConsumeResourceTime { get; private set; }
    /// <summary>
    /// Not marked for JSON and not set by either constructor. It is filled only by
    /// DeserializeDictionaries from _totalCostJson, so even a snapshot just built from a live work
    /// has it null.
    /// </summary>
    public Dictionary<ResourceID, int> TotalCost { get; private set; }
    public Dictionary<ResourceID, int> UsedResources { get; private set; }
    
    // dictionaries should be serialized additionally, they dont work with serializer
    [JsonProperty] private string _totalCostJson;
    [JsonProperty] private string _usedResourcesJson;

    public BuildStructureWorkSerializedInfo()
    {
    }

    /// <summary>
    /// A null string leaves its property as it was. A dictionary that was null when saved was
    /// written as the text "null", which reads back as a null dictionary.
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
    
    /// <summary>
    /// Progress is set by the base constructor, and everything else is copied from the live work at
    /// this moment.
    /// </summary>
    public BuildStructureWorkSerializedInfo(BuildStructureWork buildStructureWork) : base(buildStructureWork)
    {
        TimeConstructing = buildStructureWork.TimeConstructing;
        TimeToConstruct = buildStructureWork.TimeToConstruct;
        CurrentResourceTime = buildStructureWork.CurrentResourceTime;
        ConsumeResourceTime = buildStructureWork.ConsumeResourceTime;

        _totalCostJson = SerializeResourceDictionary(buildStructureWork.TotalCost);
        _usedResourcesJson = SerializeResourceDictionary(buildStructureWork.UsedResources);
        
        StructureInfo = new SerializedStructureWithInteraction(buildStructureWork.Structure);
    }
    
    private string SerializeResourceDictionary(Dictionary<ResourceID, int> resourceDictionary)
    {
        return JsonConvert.SerializeObject(resourceDictionary);
    }

}
