/*
 * Holds the saved state of an area work: the resource it gathers, its starting profit, how many
 * sub-works are completed, and each gather sub-work's own saved data. The constructor takes this
 * snapshot from a live AreaWork, and the empty constructor is there for deserialization.
 */
using System.Collections.Generic;

using Gameplay.GameResources;

using Newtonsoft.Json;
using Gameplay.Units.Player.Workers.WorkSystem;
using Gameplay.Units.Player.Workers.WorkSystem.AreaWorkSystem;
using Gameplay.Units.Workers;
using Gameplay.Units.Workers.WorkSystem.Works;

namespace Serialization.Data.Work
{
    public class AreaWorkSerializedInfo : WorkSerializedInfo
    {
        [JsonProperty]
        public ResourceID ResourceIdToGather { get; private set; }

        [JsonProperty]
        public Dictionary<ResourceID, float> AllResources { get; private set; }
    
        [JsonProperty]
        public int CompletedWorks { get; private set; }
        
        [JsonProperty]
        public List<GatherResourcesWork.SerializedData> Works { get; private set; }

        public AreaWorkSerializedInfo(){}

        public AreaWorkSerializedInfo(AreaWork areaWork) : base(areaWork)
        {
            ResourceIdToGather = areaWork.AreaWorkType.ResourceID;
            CompletedWorks = areaWork.CompletedWorks;
            // A new dictionary is built from StartingProfit, so later edits to the work's
            // dictionary do not change what gets saved.
            AllResources = new Dictionary<ResourceID, float>(areaWork.StartingProfit);
            
            Works = new List<GatherResourcesWork.SerializedData>(areaWork.Works.Count);
            for (int i = 0; i < areaWork.Works.Count; i++)
            {
                // Every entry of Works is cast to GatherResourcesWork, so the list must hold only
                // that type or the cast throws.
                Works.Add(((GatherResourcesWork)areaWork.Works[i]).Save());
            }
        }
    }
}
