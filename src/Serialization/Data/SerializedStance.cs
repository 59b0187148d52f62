/*
 * Holds a snapshot of a group stance's id and active flag for JSON; the empty constructor lets the
 * deserializer create it and fill the private setters.
 */
using Gameplay.Units;

using Newtonsoft.Json;

namespace Serialization.Data
{
    public class SerializedStance
    {
        [JsonProperty]
        public GroupStanceId Id { get; private set; }
        [JsonProperty]
        public bool IsActive { get; private set; }

        public SerializedStance()
        {
            
        }

        public SerializedStance(GroupStance stance)
        {
            Id = stance.Id;
            IsActive = stance.IsActive;
        }
    }
}
