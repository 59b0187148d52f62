/*
 * Captures a groups controller for saving as a list of per-group records.
 */
using Gameplay.Units.Enemy;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Serialization.Data.Characters
{
    public class GroupsControllerSerialized : ISerializedObjectInfo<GroupsController>
    {
        [JsonProperty]
        public List<GroupSerializedInfo> GroupsInfos { get; private set; }

        public void Serialize(GroupsController serializableType)
        {
            GroupsInfos = new List<GroupSerializedInfo>();
            // Empty groups are skipped, so positions in GroupsInfos need not match positions in
            // the controller's Groups list.
            for (var i = 0; i < serializableType.Groups.Count; i++)
            {
                var group = serializableType.Groups[i];
                if (!group.IsEmpty())
                    GroupsInfos.Add(new GroupSerializedInfo(group));
            }
        }
    }
}
