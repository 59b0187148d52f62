/*
 * Group state that takes the group out of play: on entry it unselects the group, closes the squads
 * panel, stops it, updates its movement once and disables each character's movement. On exit it
 * stops the group again and re-enables that movement.
 */
using Controllers;
using Core.States;

namespace Gameplay.Units.States
{
    public class InactiveState : GroupState
    {
        public InactiveState(Group group) : base(group)
        {
        }

        public override StateType Type => StateType.Inactive;

        public override void OnStart()
        {
            Group.Pointer.UpdateState(Group);
            Group.SelectionHandler.Unselect();

            InfoPanelController.Instance.CloseCurrentPanel(InfoPanelType.squads);

            Group.StopMoving();
            // Movement runs one update after StopMoving, before the character movement components
            // are turned off.
            Group.Movement.CustomUpdate();

            foreach (var character in Group.Characters)
            {
                character.Movement.CustomUpdate();
            }

            foreach (var character in Group.Characters)
            {
                character.RefreshCircleColor(false);
                character.Movement.enabled = false;
            }
        }

        public override void Execute()
        {
        }

        public override void OnEnd()
        {
            Group.Pointer.UpdateState(Group);
            Group.StopMoving();

            foreach (var character in Group.Characters)
            {
                // Circles are refreshed with false on both entry and exit.
                character.RefreshCircleColor(false);
                character.Movement.enabled = true;
            }
        }
    }
}
