/*
 * A sequence that orders a character to move to an enterable and then waits until the character is
 * inside it. The delegate is called in both steps, so each step sees the target as it is at that
 * tick.
 */
using BehaviourTreeCore.Nodes;
using Gameplay.Core.EnterableSystem;
using Gameplay.Units.Characters;
using System;

namespace Gameplay.Units.Player.Workers.AI
{
	public class MoveToEnterable<T>: SequenceNode where T : IEnterable
	{
		public MoveToEnterable(Character character, Func<T> enterable)
		{
			// The move order is issued once per pass through the sequence; the wait node that
			// follows keeps the sequence busy afterwards.
			AddAction(()=> character.Movement.MoveTo(enterable()));
			AddAction(new WaitTillCharacterInEnterable<T>(character, enterable));
		}
	}
	
	public class WaitTillCharacterInEnterable<T> : BehaviourTreeCore.Nodes.Action where T : IEnterable
	{
		private readonly Character _character;
		private readonly Func<T> _enterable;

		public WaitTillCharacterInEnterable(Character character, Func<T> enterable)
		{
			_character = character;
			_enterable = enterable;
		}

		protected override BehaviourTreeStatus OnTick()
		{
			// Returns Active on every tick until IsInside reports true, so the sequence does not
			// advance before the character arrives.
			if(!_character.IsInside(_enterable()))
				return BehaviourTreeStatus.Active;
			return BehaviourTreeStatus.Success;
		}
	}
}
