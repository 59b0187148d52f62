/*
 * Group state for hiding: entry stops the group, and both entry and exit refresh its pointer and
 * animation and play the dirt-dig effect.
 */
using Core.States;

namespace Gameplay.Units.States
{
    public class HideState : GroupState
    {
        public HideState(Group group) : base(group)
        {
        }

        public override StateType Type => StateType.Hiding;

        public override void OnStart()
        {
            Group.StopMoving();
            Group.Pointer.UpdateState(Group);
            Group.UpdateAnimationState();
            Group.PlayDirtDigEffect();
        }

        public override void Execute()
        {
        }

        public override void OnEnd()
        {
            Group.Pointer.UpdateState(Group);
            Group.UpdateAnimationState();
            Group.PlayDirtDigEffect();
        }
    }
}
