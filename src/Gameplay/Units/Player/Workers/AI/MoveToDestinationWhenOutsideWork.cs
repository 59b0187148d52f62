/*
 * A fallback that checks whether the worker is already inside its work and otherwise runs
 * MoveToDestination toward the movement target set earlier in the sequence.
 */
using BehaviourTreeCore.Nodes;
using Gameplay.Units.Characters;
using Gameplay.Units.IndividualAI.Controls;

namespace Gameplay.Units.Player.Workers.AI
{
	public class MoveToDestinationWhenOutsideWork : FallbackNode
	{
		public MoveToDestinationWhenOutsideWork(Character worker)
		{
			AddCondition(()=>worker.WorkModule.IsInsideWork,false);
			AddAction(new MoveToDestination(worker));
		}
	}
}
