/*
 * Saves an extra-adaptation work: its timing values, the structure it acts on, and two
 * resource-count dictionaries. Each dictionary is first turned into its own JSON string and kept
 * in a private field, so the saved record holds JSON text nested inside JSON. After loading,
 * DeserializeDictionaries must be called to turn those strings back into TotalCost and
 * UsedResources; until then both properties are null.
 */
using Gameplay.GameResources;
using Gameplay.Units.Workers.WorkSystem.Works;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Serialization.Data.Work
{
    public class ExtraAdaptationWorkSerializedInfo : WorkSerializedInfo
    {
        [JsonProperty]
        private string _totalCostJson;

        [JsonProperty]
        private string _usedResourcesJson;

        [JsonProperty]
        public SerializedStructureWithInteraction StructureInfo { get; private set; }

        [JsonProperty] public float TimeConstructing { get; private set; }
        [JsonProperty] public float TimeToConstruct { get; private set; }
        [JsonProperty] public float CurrentResourceTime { get; private set; }
        [JsonProperty] public float ConsumeResourceTime { get; private set; }
        [JsonProperty] public float StartPartialValue { get; private set; }
        public Dictionary<ResourceID, int> TotalCost { get; private set; }
        public Dictionary<ResourceID, int> UsedResources { get; private set; }

        /// <summary>
        /// Deserialization ctor
        /// </summary>
        public ExtraAdaptationWorkSerializedInfo()
        {
        }

        /// <summary>
        /// A missing string leaves its dictionary null. A dictionary that was null when saved is
        /// written as the JSON text null and also comes back as null.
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
        /// Copies the timing values as they are at save time. TotalCost and UsedResources on this
        /// object stay unset here; only their JSON strings are filled.
        /// </summary>
        public ExtraAdaptationWorkSerializedInfo(ExtraAdaptationWork extraAdaptationWork) : base(extraAdaptationWork)
        {
            TimeConstructing = extraAdaptationWork.TimeConstructing;
            TimeToConstruct = extraAdaptationWork.TimeToConstruct;
            CurrentResourceTime = extraAdaptationWork.CurrentResourceTime;
            ConsumeResourceTime = extraAdaptationWork.ConsumeResourceTime;
            StartPartialValue = extraAdaptationWork.StartPartialValue;
            _totalCostJson = SerializeResourceDictionary(extraAdaptationWork.TotalCost);
            _usedResourcesJson = SerializeResourceDictionary(extraAdaptationWork.UsedResources);
            StructureInfo = new SerializedStructureWithInteraction(extraAdaptationWork.Structure);
        }

        private string SerializeResourceDictionary(Dictionary<ResourceID, int> resourceDictionary)
        {
            return JsonConvert.SerializeObject(resourceDictionary);
        }
    }
}
