/*
 * Serializable record of one view-layer group: its id, an on/off flag and the specific layers it
 * contains. It can be built from a group asset, copied from another status, or filled by Json.NET.
 */
using System;
using Newtonsoft.Json;
using ScriptableObjectScripts.UI;

namespace Gameplay.MapLayers
{
    [Serializable]
    public class ViewLayerGroupStatus
    {
        [JsonProperty] public ViewLayerGroupId Id { get; private set; }

        public bool status;

        [JsonProperty] public SpecificViewLayerType[] SpecificViewLayerTypes { get; private set; }
        
        /// <summary>
        /// Parameterless constructor used by deserialization. The JsonProperty attributes let
        /// Json.NET set the private setters.
        /// </summary>
        public ViewLayerGroupStatus()
        {
            
        }

        /// <summary>
        /// Shares the group's array rather than copying it. The status flag stays false.
        /// </summary>
        public ViewLayerGroupStatus(ViewLayerGroup viewLayerGroup)
        {
            Id = viewLayerGroup.ViewLayerGroupId;
            SpecificViewLayerTypes = viewLayerGroup.SpecificViewLayers;
        }
        
        /// <summary>
        /// Copies the array element by element, so later edits to either status's layer types don't
        /// affect the other.
        /// </summary>
        public ViewLayerGroupStatus(ViewLayerGroupStatus viewLayerGroupStatus)
        {
            Id = viewLayerGroupStatus.Id;
            status = viewLayerGroupStatus.status;
            
            int arrayLength = viewLayerGroupStatus.SpecificViewLayerTypes.Length;
            SpecificViewLayerTypes = new SpecificViewLayerType[arrayLength]; 
            
            for (int i = 0; i < arrayLength; i++)
            {
                SpecificViewLayerTypes[i] = viewLayerGroupStatus.SpecificViewLayerTypes[i];
            }
        }
    }
}
