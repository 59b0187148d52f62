/*
 * Captures a VirtualGroupsController for saving by asking each of its groups for its own
 * serialized info, and keeps the results as an array in the controller's group order.
 */
using System.Linq;

using Gameplay.Units.Enemy;
using Gameplay.Units.Virtual;

using Newtonsoft.Json;

namespace Serialization.Data
{
    public class VirtualGroupsSerialized : ISerializedObjectInfo<VirtualGroupsController>
    {
        [JsonProperty]
        public VirtualGroup.SerializedInfo[] VirtualGroups;


        public void Serialize(VirtualGroupsController serializableType)
        {
            VirtualGroups = serializableType.Groups.Select(
                    g => g.GetSerializedInfo())
                .ToArray();
        }
    }
}
