/*
 * Saves a deconstruction work with the same fields as the deadaptation snapshot: structure,
 * elapsed time, pause flag, and current and starting profit. Progress comes from the base class.
 * Profits are kept as ResourceQuantity lists, so they load without an extra step.
 */
using System.Collections.Generic;
using Gameplay.GameResources;
using Gameplay.InGameResources;
using Gameplay.Units.Player.Workers.WorkSystem;
using Gameplay.Units.Workers.WorkSystem.Works;
using Newtonsoft.Json;

public class DeconstructWorkSerializedInfo : WorkSerializedInfo
{
    [JsonProperty] public SerializedStructureWithInteraction StructureInfo { get; private set; }
    [JsonProperty] public float TimeDeconstructing { get; private set; }
    [JsonProperty] public List<ResourceQuantity> Profit { get; private set; }
    [JsonProperty] public List<ResourceQuantity> StartingProfit { get; private set; }
    [JsonProperty] public bool IsPaused { get; private set; }

    public DeconstructWorkSerializedInfo()
    {
    }

    public DeconstructWorkSerializedInfo(DeconstructWork deconstructWork) : base(deconstructWork)
    {
        StructureInfo = new SerializedStructureWithInteraction(deconstructWork.Structure);
        TimeDeconstructing = deconstructWork.TimeDeconstructing;
        // GetProfit() gives the amount at this moment, while StartingProfit holds the amount the
        // work began with.
        Profit = ResourcesContainer.ResourcesDictionaryToList(deconstructWork.GetProfit());
        StartingProfit = ResourcesContainer.ResourcesDictionaryToList(deconstructWork.StartingProfit);
        IsPaused = deconstructWork.IsPaused;
    }
}
