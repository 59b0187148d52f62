/*
 * Saves a research work as its base Progress, the structure it runs in, and the scientific
 * materials progress accumulated so far; the empty constructor is for the JSON reader.
 */
using Gameplay.Research;
using Gameplay.Units.Player.Workers.WorkSystem;
using Newtonsoft.Json;
using Serialization;

public class ResearchWorkSerializedInfo : WorkSerializedInfo
{
    [JsonProperty] public SerializedStructureInfo SerializedStructureInfo { get; private set; }
    [JsonProperty] public float ScientificMaterialsProgress { get; private set; }


    public ResearchWorkSerializedInfo()
    {
    }

    public ResearchWorkSerializedInfo(ResearchWork researchWork) : base(researchWork)
    {
        SerializedStructureInfo = new SerializedStructureInfo(researchWork.Structure);
        ScientificMaterialsProgress = researchWork.ScientificMaterialsProgress;
    }
}
