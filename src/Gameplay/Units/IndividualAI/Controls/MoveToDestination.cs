/*
 * Behaviour-tree action that stays Running until the character's movement reports that the
 * destination is reached. It issues no move itself, so a MoveTo must come before it.
 */
using Gameplay.Units.Characters;
using BehaviourTreeCore.Nodes;

namespace Gameplay.Units.IndividualAI.Controls
{
	public class MoveToDestination : Action
	{
		private readonly Character _character;

		public MoveToDestination(Character character)
		{
			_character = character;
		}

		protected override BehaviourTreeStatus OnTick()
		{
			return !_character.Movement.HasReachedDestination() ? BehaviourTreeStatus.Running :
				BehaviourTreeStatus.Success;
		}
	}
}
