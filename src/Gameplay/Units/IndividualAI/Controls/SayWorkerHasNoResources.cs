/*
 * Action that always succeeds. When no stockroom has free space, it mutes itself and subscribes to
 * the worker-unassigned event, whose handler re-enables speaking and unsubscribes.
 */
using Gameplay.Units.Characters;
using BehaviourTreeCore.Nodes;

namespace Gameplay.Units.IndividualAI.Controls
{
	public class SayWorkerHasNoResources : Action
	{
		private Character worker;

		private bool canSpeak = true;
		
		public SayWorkerHasNoResources(Character worker)
		{
			this.worker = worker;
		}

		protected override BehaviourTreeStatus OnTick()
		{
			if (canSpeak && !worker.ResourceInHandModule.DoesAnyStockroomHasFreeSpace())
			{
				// Because of the canSpeak guard, the handler is subscribed at most once until the
				// event fires.
				worker.WorkModule.OnWorkerUnassigned += EnableSayingNoResources;
				canSpeak = false;
			}

			return BehaviourTreeStatus.Success;
		}

		private void EnableSayingNoResources(Character obj)
		{
			canSpeak = true;
			worker.WorkModule.OnWorkerUnassigned -= EnableSayingNoResources;
		}
	}
}
