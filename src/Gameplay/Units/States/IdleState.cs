/*
 * Active group state that, each frame, updates movement and scavenging, runs orders when no AI is
 * active and updates each character, then lets idle characters attack the nearest enemy in view.
 */
using Core.States;
using Gameplay.Units.Characters;
using Utilities.Extensions;

namespace Gameplay.Units.States
{
    public class IdleState : GroupState
    {
        public IdleState(Group group) : base(group)
        {
        }

        public override StateType Type => StateType.Idle;

        public override void OnStart()
        {
        }

        public override void Execute()
        {
            Group.Movement.CustomUpdate();
            Group.UpdateScavenge();

            if (!Group.AIManager.HasActiveAI)
            {
                Group.OrdersHandlers.Execute();
            }

            // Sum of each character's distance to the first character, recomputed every frame; the
            // first character adds zero.
            Group.SeparationBetweenCharacter = 0;
            for (var i = Group.Characters.Count - 1; i >= 0; i--)
            {
                Group.SeparationBetweenCharacter += (Group.Characters[i].Movement.Position -
                                                        Group.Characters[0].Movement.Position).magnitude;
                Group.Characters[i].CustomUpdate();
            }

            TryToAttack();
        }

        private void TryToAttack()
        {
            // Automatic attacks happen only while the group is on an expedition or has no order.
            if (!Group.IsOnExpedition() && !Group.OrdersHandlers.HasNoOrder())
            {
                return;
            }

            var enemy = Group.EnemiesProvider.GetNearestEnemyThatCanBeAttackedInViewRange();

            if (enemy.IsNull())
            {
                return;
            }

            // Each character picks its own target from the nearest enemy and skips the attack when
            // none is found or when hold-fire forbids it.
            for (var i = Group.Characters.Count - 1; i >= 0; i--)
            {
                if (CanAttack(Group.Characters[i]))
                {
                    var enemyTarget = Group.Characters[i].OpponentSelector.SelectTarget(enemy);
                    if (enemyTarget.IsNull() || CantFightDueToHoldingFire(enemyTarget))
                    {
                        continue;
                    }

                    Group.Characters[i].FightModule
                        .Attack(enemyTarget);
                }
            }
        }

        private bool CantFightDueToHoldingFire(Virtual.ICharacter enemyTarget)
        {
            // With stances in use and hold-your-fire active, fighting is blocked unless the group
            // is being attacked by the target's own group.
            return Group.StancesHandler.UseStances &&
                   Group.StancesHandler.IsActive(GroupStanceId.HoldYourFire) &&
                   (!Group.IsAttacked() || (Group.IsAttacked() && !Group.IsAttackedBy(enemyTarget.IGroup)));
        }

        private bool CanAttack(Character character)
        {
            // Only idle characters attack; a character that has a path may still attack when its
            // group has a vehicle.
            return character.StateMachine.InState(StateType.Idle) &&
                   (!character.Movement.HavePath || character.Group.VehicleHandler.HaveVehicle());
        }

        public override void OnEnd()
        {
        }
    }
}
