/*
 * Succeeds when the shared variable holds a component and fails when it is null, for example after
 * FindClosestBuilding stored no building.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using JetBrains.Annotations;

namespace Gameplay.Units.AI.Tasks
{
    [UsedImplicitly]
    [TaskCategory("Selrozo")]
    public class HasBehaviorValue : Conditional
    {
        public SharedBehaviour BuildingBehaviour;
        
        public override TaskStatus OnUpdate()
        {
            return BuildingBehaviour.Value != null ? TaskStatus.Success : TaskStatus.Failure;
        }
    }
}
