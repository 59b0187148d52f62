/*
 * Turns a SquadsController into a list of GroupSerializedInfo entries for the save file, one per
 * non-empty squad.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Serialization
{
    using Gameplay.Units;

    public class SquadsControllerSerialized : ISerializedObjectInfo<SquadsController>
    {
        [JsonProperty]
        public List<GroupSerializedInfo> SquadsInfo { get; private set; }
        
        /// <summary>
        /// Walks every slot up to the static AllSquadCount and skips empty squads. With only squads
        /// 0 and 2 filled, the list has two entries and slot 1 leaves no entry. The list is
        /// recreated on each call.
        /// </summary>
        public void Serialize(SquadsController serializableType)
        {
            SquadsInfo = new List<GroupSerializedInfo>();
            for (int index = 0; index < SquadsController.AllSquadCount; index++)
            {
                var squad = serializableType.GetSquadByIdx(index);
                if (squad.IsEmpty())
                {
                    continue;
                }
                SquadsInfo.Add(new GroupSerializedInfo(squad));
            }
        }
    }
}
