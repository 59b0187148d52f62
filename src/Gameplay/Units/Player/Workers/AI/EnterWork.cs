/*
 * A behaviour-tree fallback that makes a worker enter its workplace after checking whether the
 * work can be entered and whether the worker is already inside.
 */
using BehaviourTreeCore.Nodes;
using Gameplay.Units.Characters;

namespace Gameplay.Units.Player.Workers.AI
{
	public class EnterWork : FallbackNode
	{
		public EnterWork(Character worker)
		{
			AddCondition(()=> !worker.WorkModule.WorkIsEnterable, false);
			AddCondition(worker.IsInsideEnterable, false);
			AddAction(worker.WorkModule.EnterWork);
		}
	}
}
