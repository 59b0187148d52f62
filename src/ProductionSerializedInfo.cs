/*
 * Saves a production work: its structure, the time spent on the current item, and the IDs of the
 * current and the queued production data. Progress comes from the base class.
 */
using Gameplay.GameResources;
using Gameplay.Production;
using Gameplay.Units.Player.Workers.WorkSystem;
using Gameplay.Units.Workers.WorkSystem.Works;
using Newtonsoft.Json;
using Serialization;

public class ProductionSerializedInfo : WorkSerializedInfo
{
    [JsonProperty] public SerializedStructureInfo SerializedStructureInfo { get; private set; }
    [JsonProperty] public float CurrentProductionTime { get; private set; }
    [JsonProperty] public string CurrentProductionId { get; private set; }
    [JsonProperty] public string NextProductionId { get; private set; }
    
    public ProductionSerializedInfo()
    {
        
    }

    public ProductionSerializedInfo(ProductionWork productionWork) : base(productionWork)
    {
        SerializedStructureInfo = new SerializedStructureInfo(productionWork.Structure); 
        CurrentProductionTime = productionWork.CurrentProductionTime;
        // When there is no current or next production data, an empty string is stored instead of
        // null. So a work with nothing queued saves NextProductionId as "", and a loader must
        // treat "" as none.
        if (productionWork.ProductionData != null)
        {
            CurrentProductionId = productionWork.ProductionData.Id;    
        }
        else
        {
            CurrentProductionId = "";
        }

        if (productionWork.NextProductionData != null)
        {
            NextProductionId = productionWork.NextProductionData.Id;  
        }
        else
        {
            NextProductionId = "";
        }
    }
}
