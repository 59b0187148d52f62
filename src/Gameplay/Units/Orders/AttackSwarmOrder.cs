/*
 * Makes a group fight a swarm one virtual group at a time. Each Execute targets the swarm's
 * virtual group closest to the group and runs a virtual attack that adds to a fight timer. The
 * swarm's destroy event marks the order's target as obsolete. It is subscribed in the constructor
 * and removed in Dispose. The nested SerializedData saves the swarm id and the fight time, and
 * rebuilds the order by looking the swarm up again.
 */
using Gameplay.Units.Interfaces;
using Gameplay.Units.Movements.Paths;
using Gameplay.Units.Spawning;
using Gameplay.Units.Swarms;
using Gameplay.Units.Virtual;
using Newtonsoft.Json;
using Serialization.Data.Orders;
using UnityEngine;
using Utilities.Extensions;
using Zenject;

namespace Gameplay.Units.Orders
{
    public class AttackSwarmOrder : Order
    {
        /// <summary>
        /// Holds the swarm id and fight time for saving. Deserialize finds the swarm through the
        /// injected SwarmSpawner and returns null if the swarm cannot be found.
        /// </summary>
        public class SerializedData : OrderSerializedData
        {
            [JsonProperty]
            public string SwarmId;
            [JsonProperty]
            public float FightTime;

            /// <summary>
            /// Filled by injection, which must happen before Deserialize is called.
            /// </summary>
            [Inject]
            private SwarmSpawner _swarmSpawner;
            
            [JsonConstructor]
            private SerializedData()
            {
            }

            public SerializedData(Order order) : base(order)
            {
            }

            protected override Order Deserialize()
            {
                var swarm = _swarmSpawner.Get(SwarmId);

                // Unity's bool conversion treats a destroyed swarm the same as null, so a missing
                // swarm gives no order.
                if (!swarm)
                {
                    return null;
                }

                return new AttackSwarmOrder(swarm);
            }
        }
    
        private readonly Swarm _swarm;

        private float _fightTime;

        public AttackSwarmOrder(Swarm swarm)
        {
            _swarm = swarm;
            // Subscribed here rather than in StartOrder, so Dispose, not Cancel, is where the
            // handler is removed.
            _swarm.OnDestroyed += SwarmDestroyed;
        }

        private void SwarmDestroyed(GameObject obj)
        {
            InvokeOnTargetObsolete();
        }

        public override OrderState GetState()
        {
            // The order completes when the swarm is gone or has no virtual groups left. It fails
            // when the swarm's tile cannot be reached.
            if (_swarm == null || _swarm.VirtualGroups.Count == 0)
            {
                return OrderState.Completed;
            }

            return _swarm.IsOnReachableTile() ? OrderState.Running : OrderState.Failed;
        }

        public override Order StartOrder()
        {
            Group.Radio.SayAttacking();
            Group.PathDrawer.SetLineType(LineType.Attack);
            Group.LastVisitedBuilding = null;

            if (Group.VehicleHandler.HaveVehicle() && Group.VehicleHandler.Vehicle.Fuel.IsEmpty)
            {
                Group.Radio.SayNoFuel();
            }
            
            return null;
        }

        public override void Execute()
        {
            // The target is chosen again on every tick, so the group can switch to a nearer
            // virtual group as it moves.
            var enemyVirtualGroup = _swarm.VirtualGroups.GetClosest(Group.Movement.Position);
            
            Group.TargetHandler.SetTarget(enemyVirtualGroup, true, Group.TargetSelector.Enable);
            
            // The fight time is passed by reference, so it builds up across ticks. It is the value
            // that GetSerializedData saves.
            Group.PerformVirtualAttack(enemyVirtualGroup, true, ref _fightTime);
        }

        public override void Cancel()
        {
            Group.PathDrawer.SetLineType(LineType.Normal);
            Group.TargetHandler.SetTarget(null, true, Group.TargetSelector.Enable);
            Group.Movement.StopMoving();
        }

        public override void Dispose()
        {
            if (_swarm != null)
            {
                _swarm.OnDestroyed -= SwarmDestroyed;
            }
            
            base.Dispose();
        }

        public override Vector3 GetTargetPosition()
        {
            return _swarm.transform.position;
        }

        public override OrderSerializedData GetSerializedData()
        {
            return new SerializedData(this)
            {
                SwarmId = _swarm.Id,
                FightTime = _fightTime
            };
        }
    }
}
