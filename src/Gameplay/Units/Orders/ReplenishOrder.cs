/*
 * A MoveToHqOrder whose after-move step first asks the group to replenish and then runs the base
 * after-move step; the bool constructor presets IsAfterMoveActionMade.
 */
using Serialization.Data.Orders;
using UnityEngine;

namespace Gameplay.Units.Orders
{
    public class ReplenishOrder : MoveToHqOrder
    {
        public ReplenishOrder()
        {
        }

        public ReplenishOrder(bool isAfterMoveActionMade)
        {
            IsAfterMoveActionMade = isAfterMoveActionMade;
        }
        protected override void MakeAfterMoveAction()
        {
            Group.TryToReplenish();
            base.MakeAfterMoveAction();
        }

        public override OrderSerializedData GetSerializedData()
        {
            return new ReplenishOrderSerializedData(this);
        }
    }
}
