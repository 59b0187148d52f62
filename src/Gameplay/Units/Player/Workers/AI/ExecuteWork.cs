/*
 * Builds a worker's main work sequence. It checks the work hour, that work is left and that the
 * current work can run, then sets the work as the movement target, walks there while outside,
 * enters it, waits for any needed resources and finally executes the work. A nested action decides
 * whether a costed work's resources are at hand, being fetched or unavailable.
 */
using BehaviourTreeCore.Nodes;
using Gameplay.Units.Characters;
using Gameplay.Units.Player.Workers.WorkSystem;
using UnityEngine;

namespace Gameplay.Units.Player.Workers.AI
{
	public class ExecuteWork : SequenceNode
	{
		private readonly Character _worker;

		public ExecuteWork(Character worker)
		{
			_worker = worker;
			
			// The checks come before the movement and action steps, so the worker is not sent
			// toward work that cannot start.
			AddCondition(IsWorkHour, false);
			AddCondition(HasWorkToDo, false);
			AddCondition(CanExecuteCurrentWork, false);
			AddAction(worker.WorkModule.SetWorkAsMovementTarget);
			AddFallback(new MoveToDestinationWhenOutsideWork(worker));
			AddFallback(new EnterWork(worker));
			// This gate sits just before ExecuteWork, so the work runs only after the resource
			// check lets the sequence continue.
			AddAction(new WorkHasResources(worker));
			AddAction(worker.WorkModule.ExecuteWork);
		}
		
		private bool CanExecuteCurrentWork()
		{
			return _worker.WorkModule.CurrentWork.CanExecute();
		}
		
		private bool IsWorkHour() => _worker.WorkModule.IsWorkHour();
		
		private bool HasWorkToDo() => !_worker.WorkModule.IsWorkDone();
		
		private class WorkHasResources : Action
		{
			private readonly Character _worker;

			public WorkHasResources(Character worker)
			{
				_worker = worker;
			}

			protected override BehaviourTreeStatus OnTick()
			{
				// Work that does not implement IWorkWithCost needs no resources and falls through
				// to Success.
				if (_worker.WorkModule.CurrentWork is IWorkWithCost workWithCost)
				{
					//Case when the worker already carries a resource the current work needs
					if (_worker.ResourceInHandModule.HaveResource() 
					    && workWithCost.NeedResource(_worker.ResourceInHandModule.Resource.ResourceCrate.ResourceID))
					{
						return BehaviourTreeStatus.Success;
					}
					// This branch is reached only when the worker carries nothing the work needs
					// and the work reports no resource for construction.
					if (!workWithCost.HasAnyResourceForConstruction())
					{
						//Probably no resources in stockroom
						if(!workWithCost.GetResourcesDispatcher().AssignResource(_worker))
						{
							// If the dispatcher cannot assign a resource to this worker, the
							// action still succeeds, so the sequence moves on to ExecuteWork
							// instead of waiting.
							return BehaviourTreeStatus.Success;
						}

						// A resource was assigned, so the action stays Active and holds the
						// sequence here on later ticks until one of the Success cases is met.
						return BehaviourTreeStatus.Active;
					}
				}
				
				return BehaviourTreeStatus.Success;
			}
		}
	}
}
