/*
 * Fallback node that succeeds at once when the character is not inside an enterable. Otherwise it
 * asks the character to exit and stays Running until it is out.
 */
using Gameplay.Units.Characters;
using BehaviourTreeCore.Nodes;

namespace Gameplay.Units.IndividualAI.Controls
{
	public class ExitEnterableObject : FallbackNode
	{
		private class ExitInside : Action
		{
			private readonly Character _character;

			public ExitInside(Character character)
			{
				_character = character;
			}

			protected override BehaviourTreeStatus OnTick()
			{
				// Exit is called again on every tick until IsInsideEnterable turns false.
				_character.Exit();
				return _character.IsInsideEnterable() ? BehaviourTreeStatus.Running : BehaviourTreeStatus.Success;
			}
		}


		public ExitEnterableObject(Character character)
		{
			AddCondition(() => !character.IsInsideEnterable(), false);
			AddAction(new ExitInside(character));
		}
	}
}
