/*
 * Group state that parks a group: entry refreshes its pointer and count, stops it and turns off
 * its movement; exit turns movement back on, refreshes the same things and stops it again.
 */
using Core.States;

namespace Gameplay.Units.States
{
    public class ExchangeInactiveState : GroupState
    {
        public override StateType Type => StateType.ExchangeInactive;

        public ExchangeInactiveState(Group group) : base(group)
        {
        }

        public override void OnStart()
        {
            Group.Pointer.UpdateState(Group);
            Group.UpdateGroupCount();
            Group.StopMoving();

            Group.Movement.Enable = false;
        }

        public override void Execute()
        {
        }

        public override void OnEnd()
        {
            Group.Pointer.UpdateState(Group);
            Group.Movement.Enable = true;
            Group.UpdateGroupCount();
            Group.StopMoving();
        }
    }
}
