/*
 * Base for group states, giving each one the Group it acts on.
 */
using Core.States;

namespace Gameplay.Units.States
{
    public abstract class GroupState : State
    {
        protected readonly Group Group;

        protected GroupState(Group group)
        {
            Group = group;
        }
    }
}
