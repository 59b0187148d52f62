/*
 * Tracks structures whose deconstruction work is active and lets the UI step through them in a
 * loop. Creating a work adds its structure to the list. Destruction of the structure, or deletion
 * of its work (treated as a pause), removes it. A paused work adds its structure back when it
 * resumes. Event subscriptions are swapped at each of these steps so that pausing and resuming can
 * repeat.
 */
using System.Collections.Generic;
using GameInput;
using Gameplay.Rebuilding;
using UI.InfoPanels;

namespace Gameplay.Units.Player.Workers.WorkSystem.Works
{
    public class DeconstructWorkController : IHasLoopingList
    {
        private readonly DeconstructWork.Factory _deconstructWorkFactory;
        /// <summary>
        /// This list's order is the order Next and Previous step through; a resumed structure
        /// rejoins at the end.
        /// </summary>
        private List<Structure> _structuresBeingDeconstructed;

        public DeconstructWorkController(DeconstructWork.Factory deconstructWorkFactory)
        {
            _deconstructWorkFactory = deconstructWorkFactory;
            _structuresBeingDeconstructed = new List<Structure>();
        }

        public DeconstructWork CreateDeconstructWork(Structure structure, float deconstructionTime, int maxWorkers)
        {
            var deconstructWork = _deconstructWorkFactory.Create(structure, deconstructionTime, maxWorkers);

            // Add does not check for duplicates, so a structure given two works appears twice, and
            // a single removal clears only its first entry.
            _structuresBeingDeconstructed.Add(structure);
            structure.OnStructureDestroyed += RemoveStructure;

            deconstructWork.OnDeleted += WorkPaused;
            return deconstructWork;
        }

        public void RemoveStructure(Structure structure)
        {
            // Unsubscribes only when the structure was listed, so a call for a structure that is
            // not listed does nothing.
            if (_structuresBeingDeconstructed.Contains(structure))
            {
                _structuresBeingDeconstructed.Remove(structure);
                structure.OnStructureDestroyed -= RemoveStructure;
            }
        }

        /// <summary>
        /// Adapter matching the destroyed-event signature; it ignores the reason.
        /// </summary>
        private void RemoveStructure(Structure destroyedStructure, DestroyReason destroyReason)
        {
            RemoveStructure(destroyedStructure);
        }

        private void WorkPaused(WorkBase work)
        {
            // Works of other types are only unsubscribed from this handler.
            if (work is DeconstructWork deconstructWork)
            {
                var structure = deconstructWork.GetDeconstructedStructure();
                RemoveStructure(structure);

                // While paused, the work waits for a resume before its structure rejoins the list.
                deconstructWork.OnWorkResumed += WorkResumed;
                // Detaches the destroyed handler even when the structure was already missing from
                // the list, a case RemoveStructure leaves subscribed.
                structure.OnStructureDestroyed -= RemoveStructure;
            }

            work.OnDeleted -= WorkPaused;
        }

        private void WorkResumed(DeconstructWork deconstructWork)
        {
            var structure = deconstructWork.GetDeconstructedStructure();
            _structuresBeingDeconstructed.Add(structure);

            deconstructWork.OnWorkResumed -= WorkResumed;
            // Re-arms the pause handler so the work can pause and resume again.
            deconstructWork.OnDeleted += WorkPaused;
            structure.OnStructureDestroyed += RemoveStructure;
        }
        
        public IClickable GetNextElement(IClickable currentElement)
        {
            if (currentElement is Structure structure)
            {
                // An element that is not in the list is returned unchanged, as is any element that
                // is not a structure.
                int currentStructureIndex = _structuresBeingDeconstructed.IndexOf(structure);
                if (currentStructureIndex < 0)
                    return currentElement;
                // Wraps around: with three structures, index 2 goes to index 0.
                if (currentStructureIndex == _structuresBeingDeconstructed.Count - 1)
                    return _structuresBeingDeconstructed[0];
                return _structuresBeingDeconstructed[currentStructureIndex + 1];
            }

            return currentElement;
        }

        public IClickable GetPreviousElement(IClickable currentElement)
        {
            if (currentElement is Structure structure)
            {
                int currentStructureIndex = _structuresBeingDeconstructed.IndexOf(structure);
                if (currentStructureIndex < 0)
                    return currentElement;
                // Wraps backward: index 0 goes to the last entry, index 2 of three.
                if (currentStructureIndex == 0)
                    return _structuresBeingDeconstructed[_structuresBeingDeconstructed.Count - 1];
                return _structuresBeingDeconstructed[currentStructureIndex - 1];
            }

            return currentElement;
        }
    }
}
