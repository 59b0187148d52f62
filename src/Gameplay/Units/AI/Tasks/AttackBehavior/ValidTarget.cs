/*
 * Condition that decides whether the group's current target is worth attacking: any structure
 * passes, an enemy group passes unless the building it occupies is done, a character passes only
 * when it is a worker, and a null or other target fails.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Gameplay.Buildings;
using Gameplay.Rebuilding;
using Gameplay.Units.Characters;
using Gameplay.Units.Interfaces;
using JetBrains.Annotations;
using Utilities.Extensions;

// ReSharper disable once CheckNamespace
namespace Gameplay.Units.AI.Tasks.AttackBehavior
{
    [TaskCategory("Selrozo/Attack")]
    public class ValidTarget : Conditional
    {
        public SharedBehaviour GroupBehaviour;
        
        private Group _group;

        public override TaskStatus OnUpdate()
        {
            _group = (Group) GroupBehaviour.Value;
            ITargetable target = _group.TargetHandler.Target;
            switch (target)
            {
                case Group groupTarget:
                    Building occupiedBuilding = groupTarget.GetOccupiedBuilding();
                    // A group inside a building that is not yet done stays valid; once IsDone is
                    // true the target is rejected.
                    if (occupiedBuilding != null && occupiedBuilding.IsDone)
                    {
                        return TaskStatus.Failure;
                    }
                    break;
                case Structure _:
                    return TaskStatus.Success;
                case Character character:
                    if (!character.IsWorker)
                    {
                        return TaskStatus.Failure;
                    }
                    break;
                default:
                    return TaskStatus.Failure;
            }
            return TaskStatus.Success;
        }
    }
}
