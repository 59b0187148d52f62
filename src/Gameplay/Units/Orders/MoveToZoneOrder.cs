/*
 * Moves a group toward the closest entrance of the main headquarters until it is inside the given
 * distance. With moveAsCloseAsYouCan set, the group also has to reach that entrance. Partial path
 * calculation is turned on in StartOrder and off in Dispose. Execute sends the move again every
 * tick. The nested SerializedData saves the distance and the flag and rebuilds the order from
 * them.
 */
using Controllers;
using Gameplay.Buildings;
using Gameplay.Units.Spawning;
using Newtonsoft.Json;
using Serialization.Data.Orders;
using UnityEngine;

namespace Gameplay.Units.Orders
{
    public class MoveToZoneOrder : Order
    {
        public class SerializedData : OrderSerializedData
        {
            [JsonProperty]
            public float Distance;
            [JsonProperty]
            public bool MoveClose;
            
            [JsonConstructor]
            private SerializedData()
            {
            }

            public SerializedData(MoveToZoneOrder moveToZoneOrder) : base(moveToZoneOrder)
            {
                Distance = moveToZoneOrder._distance;
                MoveClose = moveToZoneOrder._moveAsCloseAsYouCan;
            }

            protected override Order Deserialize()
            {
                return new MoveToZoneOrder(Distance, MoveClose);
            }
        }
        
        private readonly float _distance;
        private readonly bool _moveAsCloseAsYouCan;
        private bool _error;

        public MoveToZoneOrder(float distance, bool moveAsCloseAsYouCan)
        {
            _distance = distance;
            _moveAsCloseAsYouCan = moveAsCloseAsYouCan;
        }

        public override Order StartOrder()
        {
            // Partial paths stay on for the whole order and are turned off in Dispose, not in
            // Cancel.
            Group.Movement.CalculatePartialPaths = true;

            return null;
        }

        public override OrderSerializedData GetSerializedData()
        {
            return new SerializedData(this);
        }

        public override void Cancel()
        {
            Group.StopMoving();
            base.Cancel();
        }

        public override void Dispose()
        {
            Group.Movement.CalculatePartialPaths = false;
            base.Dispose();
        }

        public override OrderState GetState()
        {
            if (Group.IsInZone(_distance))
            {
                if (_moveAsCloseAsYouCan)
                {
                    // In close mode a failed path keeps the order running rather than failing it.
                    if (Group.Movement.CurrentPathFailed)
                    {
                        return OrderState.Running;
                    }

                    var targetPoint = GetTargetPosition();
                    // The target is recomputed from the group's current position, so completion
                    // needs the destination to match that entrance and the group to have reached
                    // it.
                    if (Group.Movement.Destination == targetPoint && Group.Movement.HasReachedDestination())
                    {
                        return OrderState.Completed;
                    }
                }
                else
                {
                    return OrderState.Completed;
                }
            }

            return OrderState.Running;
        }

        public override void Execute()
        {
            // The move is sent every tick toward the entrance closest to where the group is now.
            Group.Movement.MoveTo(GetTargetPosition());
        }

        public override Vector3 GetTargetPosition()
        {
            if (BuildingsController.MainHeadquarter != null)
            {
                return BuildingsController.MainHeadquarter.GetClosestEntrance(Group.Position);
            }
            // With no headquarters, the group's own position is the target, so the group stays
            // where it is.
            return Group.Position;
        }
    }
}
