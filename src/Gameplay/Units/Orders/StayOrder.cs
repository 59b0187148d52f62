/*
 * Holds a group at a position or inside an enterable; it never reports an ending state, so it
 * lasts until it is cancelled, cleared or made obsolete.
 */
using Gameplay.Core.EnterableSystem;
using Serialization.Data.Orders;
using UnityEngine;

namespace Gameplay.Units.Orders
{
    public class StayOrder : Order
    {
        public Vector3? StayPosition;
        public IEnterable Enterable;

        public override OrderState GetState()
        {
            return OrderState.Running;
        }
        public override Order StartOrder()
        {
            // Values set before start are kept, and missing ones come from the group's current
            // position and enterable; an enterable takes precedence over the position.
            if (StayPosition == null)
            {
                StayPosition = Group.Position;
            }

            if (Enterable == null)
            {
                Enterable = Group.Enterable;
            }

            if (Enterable != null)
            {
                Group.Movement.MoveTo(Enterable);
            }
            else
            {
                Group.Movement.MoveTo(StayPosition.Value);
            }

            return null;
        }
        public override void Execute()
        {
        }
        public override OrderSerializedData GetSerializedData()
        {
            return new StayOrderSerializedData(this);
        }
        public override Vector3 GetTargetPosition() => StayPosition ?? Group.Movement.Position;
    }
}
