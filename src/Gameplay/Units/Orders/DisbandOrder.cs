/*
 * Walks the group to the main headquarters and disbands it once every character is inside. The
 * bool constructor lets a restored order start with the action already marked as done.
 */
using Serialization.Data.Orders;

namespace Gameplay.Units.Orders
{
    public class DisbandOrder : MoveToHqOrder
    {
        public DisbandOrder()
        {
        }
        
        public DisbandOrder(bool isAfterMoveActionMade)
        {
            IsAfterMoveActionMade = isAfterMoveActionMade;
        }

        protected override void MakeAfterMoveAction()
        {
            // The group is disbanded before base marks IsAfterMoveActionMade, so the next GetState
            // reports Completed.
            Group.Disband();
            base.MakeAfterMoveAction();
        }

        public override OrderSerializedData GetSerializedData()
        {
            return new DisbandOrderSerializedData(this);
        }
    }
}
