/*
 * Action that keeps a group hidden underground. On start it switches the group into HideState and
 * plays each character's hide animation. It then keeps running while the lair finder says it is
 * time to hide.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Gameplay.Units.States;
using Gameplay.Units.Characters;

namespace Gameplay.Units.AI.Tasks
{
    [TaskCategory("Selrozo/Lair")]
    public class HideInGround : Action
    {
        public SharedBehaviour GroupBehaviour;

        private Group _group;

        public override void OnStart()
        {
            _group = (Group) GroupBehaviour.Value;

            _group.StateMachine.SetState<HideState>();

            IEnumerable<Character> characters = _group.Characters;
            foreach (Character t in characters)
            {
                t.AnimationController.HideUnderground(true);
            }
        }

        public override TaskStatus OnUpdate()
        {
            // Being attacked ends hiding at once with Failure, before the time check is made.
            if (_group.IsAttacked())
            {
                return TaskStatus.Failure;
            }

            if (_group.LairFinder.TimeToHide())
            {
                return TaskStatus.Running;
            }
            
            return TaskStatus.Success;
        }

        public override void OnEnd()
        {
            // Returns the state machine to the state it had before HideState, whichever way the
            // task ended.
            _group.StateMachine.SetPreviousState();
        }
    }
}
