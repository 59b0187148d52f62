/*
 * Conditional that succeeds when the group is closer than Distance (100 by default) to the nearest
 * entrance of the nearest headquarters. It fails when the group is farther away or no headquarters
 * exists. Because the test is >=, 99.5 units away succeeds and exactly 100 fails.
 */
using BehaviorDesigner.Runtime.Tasks;
using Controllers;
using JetBrains.Annotations;
using UnityEngine;
using Zenject;

namespace Gameplay.Units.AI.Tasks
{
    [UsedImplicitly]
    [TaskCategory("Selrozo")]
    public class InDistanceFromHq : BehaviourConditional<Group>
    {
        [Inject] private StockroomsController _stockroomsController;

        public float Distance = 100;

        public override TaskStatus OnUpdate()
        {
            var headquarter = _stockroomsController.GetNearestHq(Behaviour.Position);

            if (headquarter == null)
                return TaskStatus.Failure;

            var closestPoint = Behaviour.Position;
            var callPoint = headquarter.GetClosestEntrance(closestPoint);

            if (Vector3.Distance(closestPoint, callPoint) >= Distance)
            {
                return TaskStatus.Failure;
            }

            return TaskStatus.Success;
        }
    }
}
