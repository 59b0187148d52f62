/*
 * Saves a forecast work as its base Progress plus a snapshot of the structure it runs in; the
 * empty constructor is for the JSON reader.
 */
using Gameplay.Units.Player.Workers.WorkSystem;
using Gameplay.Weather;
using Newtonsoft.Json;
using Serialization;

public class ForecastWorkSerializedInfo : WorkSerializedInfo
{
    [JsonProperty] public SerializedStructureInfo SerializedStructureInfo { get; private set; }

    public ForecastWorkSerializedInfo()
    {
        
    }
    
    public ForecastWorkSerializedInfo(ForecastWork forecastWork):base(forecastWork)
    {
        SerializedStructureInfo = new SerializedStructureInfo(forecastWork.Structure);
    }
}
