/*
 * Snapshot of one Structure for saving. The constructor copies the structure's runtime type, id,
 * resource quantities and generated flag into JSON properties. The attribute drops null-valued
 * properties from the output.
 */
using System;
using System.Collections.Generic;
using Gameplay.InGameResources;
using Gameplay.Rebuilding;
using Newtonsoft.Json;

namespace Serialization
{
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class SerializedStructureInfo
    {
        [JsonProperty]
        public string Id { get; protected set; }
        
        /// <summary>
        /// Not written to JSON. Only the Structure constructor sets it, for subclasses to read.
        /// </summary>
        protected readonly Structure Structure;
        
        [JsonProperty]
        public Type Type { get; private set; }
        
        [JsonProperty]
        public List<ResourceQuantity> Resources { get; private set; }
        
        [JsonProperty] 
        public bool IsGenerated { get; protected set; }

        /// <summary>
        /// Lets the JSON deserializer create an instance; Structure then stays null.
        /// </summary>
        public SerializedStructureInfo()
        {
            
        }
        
        public SerializedStructureInfo(Structure structure)
        {
            Structure = structure;
            Type = structure.GetType();
            Id = structure.GetId();
            Resources = structure.StructureResourceContainer.ConvertToResourceQuantityList();
            IsGenerated = structure.IsGenerated;
        }
    }
}
