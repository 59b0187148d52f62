/*
 * Sequence that, after checks on work hours and held resources, asks the hand module to pick the
 * nearest stockroom holding the needed resources. It stops if none was set, walks there through
 * GoToEnterable, and finally requires the resource take to report a result.
 */
using BehaviourTreeCore.Nodes;
using Gameplay.Buildings;
using Gameplay.Units.Characters;
using Gameplay.Units.Player;
using Gameplay.Units.Player.Workers.AI;

namespace Gameplay.Units.IndividualAI.Controls
{
	public class TakeResourceFromStockroom : SequenceNode
	{
		public TakeResourceFromStockroom(Character worker)
		{
			var resourceInHHandModule = worker.ResourceInHandModule;
			AddCondition(worker.WorkModule.IsWorkHour, false);
			AddCondition(resourceInHHandModule.HaveResource);
			AddCondition(resourceInHHandModule.NeedResourceFromBase, false);
			AddAction(resourceInHHandModule.MoveToNearestStockroomWithResource);
			AddCondition(() => resourceInHHandModule.StockroomWithResourcesNeeded != null, false);
			// The target is read through a lambda, so the stockroom chosen by the action before it
			// is used, not the value at construction.
			AddFallback(new GoToEnterable<Building>(worker,()=>resourceInHHandModule.StockroomWithResourcesNeeded));
			AddCondition(resourceInHHandModule.GetNeededResourcesFromStockroom, false);
		}
	}
}
