/*
 * Extension helpers on IGroup: view range by day or night, a range check against the collision
 * detector's radius, and one frame of virtual fighting. The fight step keeps fightTime in the
 * caller's ref variable. It decays while the groups are out of range, grows up to
 * MaxVirtualFightTime while they are in contact, and lets each of the first
 * MaxCharacterInVirtualFight characters strike once fightTime exceeds that character's initiative.
 */
using Controllers.Time;
using Gameplay.Units.Characters;
using Gameplay.Units.Virtual;
using UnityEngine;
using Utilities.Extensions;

namespace Gameplay.Units.Interfaces
{
	public static class GroupsExtensions
	{
		public static float GetViewRange(this IGroup group)
			=> TimeController.IsNight() ? group.Draft.CharacterDraft.characterStats.NightViewRange :
				group.Draft.CharacterDraft.characterStats.DayViewRange;

		public static bool InCollisionRange(this IGroup group, Vector3 target)
			=> group.CollisionDetector.Radius >= (target - group.Position).magnitude;

		public static void PerformVirtualAttack(this IGroup group, IGroup target, bool move, ref float fightTime)
		{
			void Attack(ICharacter character, IGroup t)
			{
				// A character strikes its current enemy if it has one, otherwise a random member
				// of the target group.
				character.FightModule.VirtualAttack(character.FightModule.HaveEnemy()
					? character.FightModule.Enemy
					: t.ICharacters.GetReadOnlyRandom());
			}

			if (TimeController.IsPaused)
				return;

			if (!group.InCollisionRange(target.Position))
			{
				if (fightTime > 0)
					fightTime -= TimeController.GameplayDeltaTime;
				if (move)
					group.MoveTo(target.Position);
				return;
			}

			// Only a concrete Group exposes Movement, so other IGroup types are not stopped.
			if (group is Group g)
				g.Movement.StopMoving();

			if (fightTime < group.Draft.MaxVirtualFightTime)
				fightTime += TimeController.GameplayDeltaTime;

			for (var i = 0; i < group.Draft.MaxCharacterInVirtualFight; i++)
			{
				// Example: a character with initiative 1.5 first attacks on the frame when
				// fightTime passes 1.5 seconds of contact, and then attacks every frame after
				// that.
				if (group.ICharacters.Count <= i || !(fightTime >
				                                      group.ICharacters[i].FightModule.GetCombatStats()
					                                      .Initiative))
					continue;
				// Stops attacking once the target group has no characters left.
				if (target.ICharacters.Count <= 0)
					break;

				Attack(group.ICharacters[i], target);
			}
		}
	}
}
