/*
 * Attacks a single virtual group. State, target setup, subscription and cancelling come from
 * AttackOrder, and each Execute runs one virtual attack step. The nested SerializedData saves the
 * virtual group's id and the fight time, and rebuilds the order through the injected
 * VirtualGroupsController.
 */
using Gameplay.Units.Enemy;
using Gameplay.Units.Interfaces;
using Gameplay.Units.Virtual;
using Newtonsoft.Json;
using Serialization.Data.Orders;
using UnityEngine;
using Zenject;

namespace Gameplay.Units.Orders
{
    public class AttackVirtualGroupOrder : AttackOrder
    {
        public class SerializedData : OrderSerializedData
        {
            [JsonProperty]
            public string VirtualGroupId;
            [JsonProperty]
            public float FightTime;
            
            /// <summary>
            /// Filled by injection before Deserialize runs.
            /// </summary>
            [Inject]
            private VirtualGroupsController _virtualGroupsController;
            
            [JsonConstructor]
            private SerializedData()
            {
            }

            public SerializedData(Order order) : base(order)
            {
            }

            protected override Order Deserialize()
            {
                var virtualGroup = _virtualGroupsController.Get(VirtualGroupId);

                // A virtual group that is null or destroyed cannot be found, so no order is
                // rebuilt.
                if (!virtualGroup)
                {
                    return null;
                }

                return new AttackVirtualGroupOrder(virtualGroup);
            }
        }
        
        private readonly VirtualGroup _virtualGroup;

        private float _fightTime;

        /// <summary>
        /// The same object is passed to the base as an IGroup and kept here with its concrete type,
        /// because PerformVirtualAttack and serialization need it.
        /// </summary>
        public AttackVirtualGroupOrder(VirtualGroup virtualGroup) : base(virtualGroup)
        {
            _virtualGroup = virtualGroup;
        }

        public override void Execute()
        {
            // The fight time is passed by reference, so it builds up across calls and is the value
            // that gets saved.
            Group.PerformVirtualAttack(_virtualGroup, true, ref _fightTime);
        }

        public override OrderSerializedData GetSerializedData()
        {
            return new SerializedData(this)
            {
                VirtualGroupId = _virtualGroup.ID,
                FightTime = _fightTime
            };
        }
    }
}
