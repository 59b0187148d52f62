/*
 * Conditional task that picks the nearest building the group's collision detector knows about and
 * that the group may go to. It writes the result into the shared building variable and succeeds
 * only if one was found.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Gameplay.Buildings;
using JetBrains.Annotations;
using Utilities.Extensions;

namespace Gameplay.Units.AI.Tasks
{
    [UsedImplicitly]
    [TaskCategory("Selrozo")]
    public class FindClosestBuilding : Conditional
    {
        public SharedBehaviour GroupBehavior;
        public SharedBehaviour BuildingBehaviour;

        private Group _group;
        private Building _building;

        public override void OnStart()
        {
            _group = (Group)GroupBehavior.Value;
        }

        public override TaskStatus OnUpdate()
        {
            BuildingBehaviour.Value = GetClosestBuilding();

            // Unity's bool conversion treats a missing building as false, giving Failure.
            return BuildingBehaviour.Value ? TaskStatus.Success : TaskStatus.Failure;
        }

        private Building GetClosestBuilding()
        {
            return _group.CollisionDetector.Buildings.GetClosest(_group.transform.position, CanEnter);
        }

        private bool CanEnter(Building building)
        {
            // Null entries are filtered out first, so CanGoToBuilding never receives null.
            return building != null && _group.CanGoToBuilding(building);
        }
    }
}
