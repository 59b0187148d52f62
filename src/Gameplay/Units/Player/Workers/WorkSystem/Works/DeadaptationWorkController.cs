/*
 * Keeps the list of structures currently being deadapted and lets the UI step forward and backward
 * through it, wrapping at both ends. A structure leaves the list when it is destroyed or when its
 * DeadaptationWork raises OnDeleted. It returns when that work raises OnWorkResumed, with the
 * event subscriptions swapped at each step.
 */
using System;
using System.Collections.Generic;
using Gameplay.Buildings;
using Gameplay.Rebuilding;
using Gameplay.Units.Workers.WorkSystem.Works;
using GameInput;
using UI.InfoPanels;

namespace Gameplay.Units.Player.Workers.WorkSystem.Works
{
	public class DeadaptationWorkController : IHasLoopingList
	{
		private readonly List<Structure> _structuresBeingDeadapted;

		public DeadaptationWorkController()
		{
			_structuresBeingDeadapted = new List<Structure>();
		}

		/// <summary>
		/// There is no duplicate check, so adding the same building twice lists it twice.
		/// </summary>
		public void AddStructure(Building building)
		{
			_structuresBeingDeadapted.Add(building);
			building.OnStructureDestroyed += RemoveStructure;
			building.DeadaptationWork.OnDeleted += WorkPaused;
		}

		public void RemoveStructure(Structure structure)
		{
			// An unlisted structure is left as is, including its subscriptions.
			if (_structuresBeingDeadapted.Contains(structure))
			{
				_structuresBeingDeadapted.Remove(structure);
				structure.OnStructureDestroyed -= RemoveStructure;
			}
		}

		private void RemoveStructure(Structure destroyedStructure, DestroyReason destroyReason)
		{
			RemoveStructure(destroyedStructure);
		}

		/// <summary>
		/// Handles OnDeleted: the structure leaves the list, and the controller waits for
		/// OnWorkResumed to add it back.
		/// </summary>
		private void WorkPaused(WorkBase work)
		{
			if (work is DeadaptationWork deadaptationWork)
			{
				var workStructure = deadaptationWork.GetDeconstructedStructure();
				RemoveStructure(workStructure);
				deadaptationWork.OnWorkResumed += WorkResumed;
				// Unsubscribing a handler that is not attached has no effect, so this also covers
				// a structure that was not in the list.
				workStructure.OnStructureDestroyed -= RemoveStructure;
			}
			// Detached for any work type, so each OnDeleted is handled once per subscription.
			work.OnDeleted -= WorkPaused;
		}

		private void WorkResumed(WorkBase work)
		{
			if (work is DeadaptationWork deadaptationWork)
			{
				var workStructure = deadaptationWork.GetDeconstructedStructure();
				// Re-adds the structure and restores both subscriptions, so a later delete or
				// destruction is tracked again.
				_structuresBeingDeadapted.Add(workStructure);
				deadaptationWork.OnWorkResumed -= WorkResumed;
				deadaptationWork.OnDeleted += WorkPaused;
				workStructure.OnStructureDestroyed += RemoveStructure;
			}
		}

		public IClickable GetNextElement(IClickable currentElement)
		{
			if(currentElement is Structure structure)
			{
				int index = _structuresBeingDeadapted.IndexOf(structure);
				if (index < 0)
				{
					return currentElement;
				}
				// Wraps around: with [A, B, C], C leads to A. A non-Structure or unlisted element
				// is returned unchanged.
				return index == _structuresBeingDeadapted.Count - 1 ? 
					_structuresBeingDeadapted[0] : _structuresBeingDeadapted[index + 1];
			}
			return currentElement;
		}

		public IClickable GetPreviousElement(IClickable currentElement)
		{
			if(currentElement is Structure structure)
			{
				int index = _structuresBeingDeadapted.IndexOf(structure);
				if (index < 0)
				{
					return currentElement;
				}
				// The mirror of the forward step: with [A, B, C], A leads back to C.
				return index == 0? 
					_structuresBeingDeadapted[_structuresBeingDeadapted.Count - 1] : _structuresBeingDeadapted[index - 1];
			}
			return currentElement;
		}
	}
}
