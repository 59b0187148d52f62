/*
 * A fallback that wraps a MoveToEnterable sequence so it can be added as one node. The target is
 * passed as a delegate, so it is looked up when the nodes run, not when the tree is built.
 */
using BehaviourTreeCore.Nodes;
using Gameplay.Core.EnterableSystem;
using Gameplay.Units.Characters;
using System;

namespace Gameplay.Units.Player.Workers.AI
{
	public class GoToEnterable<T>: FallbackNode where T : IEnterable
	{
		public GoToEnterable(Character character, Func<T> enterable)
		{
			AddSequence(new MoveToEnterable<T>(character, enterable));
		}
	}
}
