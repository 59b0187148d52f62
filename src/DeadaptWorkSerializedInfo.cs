/*
 * Saves a deadaptation work: its structure, elapsed deconstruction time, pause flag and two
 * resource amounts, with Progress taken by the base class. The resource amounts are stored as
 * lists of ResourceQuantity rather than dictionaries, so nothing has to be rebuilt after loading.
 */
using System.Collections.Generic;
using Gameplay.GameResources;
using Gameplay.InGameResources;
using Gameplay.Units.Player.Workers.WorkSystem;
using Gameplay.Units.Workers.WorkSystem.Works;
using Newtonsoft.Json;

public class DeadaptWorkSerializedInfo : WorkSerializedInfo
{
    [JsonProperty] public SerializedStructureWithInteraction StructureInfo { get; private set; }
    [JsonProperty] public float TimeDeconstructing { get; private set; }
    [JsonProperty] public List<ResourceQuantity> Profit { get; private set; }
    [JsonProperty] public List<ResourceQuantity> StartingProfit { get; private set; }
    [JsonProperty] public bool IsPaused { get; private set; }

    public DeadaptWorkSerializedInfo()
    {
    }
    
    public DeadaptWorkSerializedInfo(DeadaptationWork deadaptationWork) : base(deadaptationWork)
    {
        StructureInfo = new SerializedStructureWithInteraction(deadaptationWork.Structure);
        TimeDeconstructing = deadaptationWork.TimeDeconstructing;
        // The current profit comes from the GetProfit() call and the starting profit from a
        // property; the same helper flattens both into lists.
        Profit = ResourcesContainer.ResourcesDictionaryToList(deadaptationWork.GetProfit());
        StartingProfit = ResourcesContainer.ResourcesDictionaryToList(deadaptationWork.StartingProfit);
        IsPaused = deadaptationWork.IsPaused;
    }
}
