/*
 * Behaviour-tree action that calls the supplied predicate on every tick and returns Running until
 * it yields true, then Success.
 */
using System;
using BehaviourTreeCore.Nodes;

namespace Gameplay.Units.GroupAI.Actions
{
	public class WaitUntilCondition : BehaviourTreeCore.Nodes.Action
	{
		private Func<bool> _condition;
		
		public WaitUntilCondition(Func<bool> condition)
		{
			_condition = condition;
		}

		protected override BehaviourTreeStatus OnTick()
		 => _condition() ? BehaviourTreeStatus.Success : BehaviourTreeStatus.Running;
	}
}
