/*
 * Turns mouse releases over a visible enemy group into orders for the selected squads. Each
 * release runs the base handler first. Clicked then acts only when the released button is the
 * squad-order button, as set by SquadMoverInput.IsMoveSquadByRMB, and at least one squad is
 * selected. If the group cannot be attacked, the radio squad answers negatively. Otherwise every
 * selected squad is ordered to attack when the group is hostile to the player or Alt is held, and
 * to move to the group's position when it is not.
 */
using Controllers;
using GameInput.Interfaces;
using Gameplay.Units.Cursors;
using Gameplay.Units.Orders;
using GameInput;

namespace Gameplay.Units.MouseEventHandlers
{
    public class EnemyMouseEventsHandler : GroupMouseEventsHandler
    {
        public override void OnReleasedPrimary<T>(T cursor)
        {
            if (Group.IsVisible())
            {
                base.OnReleasedPrimary(cursor);
                // Primary counts as the order button only when squads are not moved by the right
                // button; the secondary release passes the opposite value.
                Clicked(cursor, !SquadMoverInput.IsMoveSquadByRMB);
            }
        }

        public override void OnReleasedSecondary<T>(T cursor)
        {
            if (Group.IsVisible())
            {
                base.OnReleasedSecondary(cursor);
                Clicked(cursor, SquadMoverInput.IsMoveSquadByRMB);
            }
        }

        private void Clicked<T>(T cursor, bool clickCondition) where T : ICursor
        {
            if (cursor is not SquadCursor squadCursor)
            {
                return;
            }

            // Needs both the matching button and a non-empty selection, so a click with nothing
            // selected only runs the base handling.
            if (!(clickCondition && SquadsController.SelectedSquadsCount > 0))
            {
                return;
            }

            Group.Pointer.Animator.PlayBlink();

            if (!Group.CanBeAttacked())
            {
                squadCursor.SquadsController.GetRadioSquad().Radio.SayNegative();
                return;
            }

            for (int i = SquadsController.SelectedSquadsCount - 1; i >= 0; i--)
            {
                var squad = squadCursor.SquadsController.GetSelectedSquad(i);
                var forceIgnore = _gameKeysController.IsAltPressed;

                // The non-short-circuit | reads both operands; holding Alt forces an attack order
                // even on a group that is not hostile.
                if (Group.AffiliationProvider.Get(Fraction.Player) == Affiliation.Hostile | forceIgnore)
                {
                    squad.OrdersHandlers.GiveOrder(new AttackGroupOrder(Group));
                }
                else
                {
                    squad.OrdersHandlers.GiveOrder(new MoveOrder(Group.Position, false));
                }
            }
        }

        public EnemyMouseEventsHandler(Group group, GameKeysController gameKeysController) : base(group,
            gameKeysController)
        {
        }
    }
}
