/*
 * Answers hostility and distance queries for one group against the groups its collision detector
 * currently holds. Hostility comes from IsEnemy, range from the group's FightRange, and the
 * nearest-target methods pass these tests to GetClosest around the group's position.
 */
using System;
using Gameplay.CollisionDetections;
using Gameplay.Units.Characters;
using Gameplay.Units.Interfaces;
using JetBrains.Annotations;
using Utilities.Extensions;

namespace Gameplay.Units
{
	public class EnemiesProvider
	{
		private readonly Gameplay.Units.Interfaces.IGroup _group;
		private readonly CollisionDetector _detector;
		/// <summary>
		/// Method groups are cached as delegates in the constructor so the view-range lookups pass
		/// the same instances on every call.
		/// </summary>
		private readonly Func<Gameplay.Units.Interfaces.IGroup, bool> _isEnemyFunc;
		private readonly Func<Gameplay.Units.Interfaces.IGroup, bool> _isValidEnemyFunc;

		public EnemiesProvider(Gameplay.Units.Interfaces.IGroup group)
		{
			_group = group;
			_detector = _group.CollisionDetector;
			_isEnemyFunc = IsEnemy;
			_isValidEnemyFunc = IsEnemyAttackable;
		}

		public bool HaveEnemyInViewRange()
		{
			foreach (var group in _detector.Groups)
			{
				if (IsEnemy(group))
				{
					return true;
				}
			}
			
			return false;
		}

		[CanBeNull]
		public Gameplay.Units.Interfaces.IGroup GetEnemyInFightRange()
		{
			foreach (var group in _detector.Groups)
			{
				if (IsEnemy(group) && IsInFightRange(group))
				{
					return group;
				}
			}
			
			return null;
		}

		[CanBeNull]
		public Gameplay.Units.Interfaces.IGroup GetNearestEnemyInFightRange(Func<Gameplay.Units.Interfaces.IGroup, bool> condition = null)
		{
			// A null condition adds no filter; otherwise the candidate must also satisfy it.
			return _detector.Groups.GetClosest(_group.Position, g => IsEnemy(g) && IsInFightRange(g) && (condition == null || condition(g)));
		}
		
		public bool IsInFightRange(Gameplay.Units.Interfaces.IGroup enemy)
		{
			return !enemy.IsNull() && _group.Position.InDistance(enemy.Position, _group.FightRange);
		}
		
		public Gameplay.Units.Interfaces.IGroup GetNearestEnemyInViewRange()
		{
			return _detector.Groups.GetClosest(_group.Position, _isEnemyFunc);
		}

		public Gameplay.Units.Interfaces.IGroup GetNearestEnemyThatCanBeAttackedInViewRange()
		{
			return _detector.Groups.GetClosest(_group.Position, _isValidEnemyFunc);
		}

		public bool IsEnemyAttackable(Gameplay.Units.Interfaces.IGroup g)
		{
			if (!IsEnemy(g))
			{
				return false;
			}

			// Only concrete Group instances are asked CanBeAttacked; any other hostile IGroup
			// counts as attackable.
			var enemyGroup = g as Group;
			if (enemyGroup != null && !enemyGroup.CanBeAttacked())
			{
				return false;
			}

			return true;
		}
		public bool IsEnemy(Gameplay.Units.Interfaces.IGroup g)
		{
			// For a player group, the other side's stance toward Player decides; for any other
			// fraction, the group's own stance toward the other's fraction does.
			return _group.Fraction == Fraction.Player
				? g.AffiliationProvider.Get(Fraction.Player) == Affiliation.Hostile
				: _group.AffiliationProvider.Get(g.Fraction) == Affiliation.Hostile;
		}
		public bool IsEnemy(Character c)
		{
			// A character with no group is judged as if it were on the Player side.
			return c.Group != null
				? IsEnemy(c.Group)
				: _group.AffiliationProvider.Get(Fraction.Player) == Affiliation.Hostile;
		}
	}
}
