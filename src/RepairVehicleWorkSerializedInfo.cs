/*
 * Saves a vehicle repair work. The vehicle is stored by its Id, along with the repair timers,
 * progress values and the resources held in the work's container as a ResourceQuantity list. The
 * starting cost and used resources are written as JSON strings. DeserializeDictionaries turns them
 * back into StartingCost and UsedResources once loading is done.
 */
using System.Collections.Generic;
using Gameplay.GameResources;
using Gameplay.InGameResources;
using Gameplay.Units.Player.Workers.WorkSystem;
using Gameplay.Units.Workers.WorkSystem.Works;
using Newtonsoft.Json;

public class RepairVehicleWorkSerializedInfo : WorkSerializedInfo
{
    // dictionaries should be serialized additionally, they don't work with serializer
    public Dictionary<ResourceID, int> StartingCost { get; private set; }
    /// <summary>
    /// Like StartingCost, this is neither written to JSON nor set by the constructor; it only gets
    /// a value in DeserializeDictionaries.
    /// </summary>
    public Dictionary<ResourceID, int> UsedResources { get; private set; }

    /// <summary>
    /// Only the Id is stored, so whatever restores the work must find the vehicle again by this
    /// string.
    /// </summary>
    [JsonProperty] public string VehicleId { get; private set; }
    [JsonProperty] public float TimeRepairing { get; private set; }
    [JsonProperty] public float TimeToRepair { get; private set; }
    [JsonProperty] public float CurrentResourceTime { get; private set; }
    [JsonProperty] public float ConsumeResourceTime { get; private set; }
    [JsonProperty] public float PreviousProgress { get; private set; }
    [JsonProperty] public float StartHealthDiff { get; private set; }
    /// <summary>
    /// Unlike the two dictionaries, the container contents are stored as a list and need no extra
    /// step after loading.
    /// </summary>
    [JsonProperty] public List<ResourceQuantity> Resources { get; private set; }
    
    [JsonProperty] private string _startingCostJson;
    [JsonProperty] private string _usedResourcesJson;

    public RepairVehicleWorkSerializedInfo()
    {
    }

    /// <summary>
    /// Progress comes from the base constructor. Everything here is read from the live work, and
    /// the vehicle reference must not be null, since its Id is read directly.
    /// </summary>
    public RepairVehicleWorkSerializedInfo(VehicleRepairWork vehicleRepairWork) : base(vehicleRepairWork)
    {
        TimeRepairing = vehicleRepairWork.TimeRepairing;
        TimeToRepair = vehicleRepairWork.TimeToRepair;
        CurrentResourceTime = vehicleRepairWork.CurrentResourceTime;
        ConsumeResourceTime = vehicleRepairWork.ConsumeResourceTime;
        PreviousProgress = vehicleRepairWork.PreviousProgress;
        StartHealthDiff = vehicleRepairWork.StartHealthDiff;
        Resources = vehicleRepairWork.ResourcesContainer.ConvertToResourceQuantityList();

        _startingCostJson = SerializeResourceDictionary(vehicleRepairWork.StartingCost);
        _usedResourcesJson = SerializeResourceDictionary(vehicleRepairWork.UsedResources);
        VehicleId = vehicleRepairWork.VehicleBeingRepaired.Id;
    }
    
    /// <summary>
    /// A null string leaves the matching dictionary as it was. Saved text "null" yields a null
    /// dictionary.
    /// </summary>
    public void DeserializeDictionaries()
    {
        if (_startingCostJson != null)
        {
            StartingCost = JsonConvert.DeserializeObject<Dictionary<ResourceID, int>>(_startingCostJson);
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
