/*
 * Keeps an ordered list of structures under deconstruction so the UI can cycle through them with
 * next and previous. A deconstruct work's OnDeleted is treated as a pause: the structure leaves
 * the list until OnWorkResumed puts it back at the end. Destroying a structure removes it for
 * good.
 */
using System;
using System.Collections.Generic;
using GameInput;
using Gameplay.Core.EnterableSystem;
using Gameplay.Rebuilding;
using Gameplay.Units.Player.Workers.WorkSystem;
using Gameplay.Units.Workers.WorkSystem.Works;
using UI.InfoPanels;

namespace Gameplay.Units.Workers.WorkSystem
{
    public class DeconstructWorkController : IHasLoopingList
    {
        private readonly List<Structure> _structuresBeingDeconstructed = new List<Structure>();
        
        public void AddStructure(Structure structure)
        {
            _structuresBeingDeconstructed.Add(structure);
            structure.OnStructureDestroyed += RemoveStructure;
            structure.DeconstructWork.OnDeleted += WorkPaused;
        }
        
        public void RemoveStructure(Structure structure)
        {
            if (_structuresBeingDeconstructed.Contains(structure))
            {
                _structuresBeingDeconstructed.Remove(structure);
                structure.OnStructureDestroyed -= RemoveStructure;

                // Covers a structure whose deconstruct work is already gone.
                if (structure.DeconstructWork != null)
                {
                    structure.DeconstructWork.OnDeleted -= WorkPaused;
                }
            }
        }
        
        private void RemoveStructure(Structure destroyedStructure, DestroyReason destroyReason)
        {
            RemoveStructure(destroyedStructure);
        }
        
        /// <summary>
        /// RemoveStructure already drops both listeners; this handler then waits for the work to
        /// resume.
        /// </summary>
        private void WorkPaused(WorkBase work)
        {
            if (work is DeconstructWork deconstructWork)
            {
                var structure = deconstructWork.GetDeconstructedStructure();
                RemoveStructure(structure);
                
                deconstructWork.OnWorkResumed += WorkResumed;
                structure.OnStructureDestroyed -= RemoveStructure;
            }
            
            // Runs for any work type, so a work that is not a DeconstructWork is still detached.
            work.OnDeleted -= WorkPaused;
        }

        /// <summary>
        /// Mirrors WorkPaused: re-adds the structure at the end of the list and restores the delete
        /// and destroy listeners.
        /// </summary>
        private void WorkResumed(DisassembleWork disassembleWork)
        {
            var structure = disassembleWork.GetDeconstructedStructure();
            _structuresBeingDeconstructed.Add(structure);
            
            disassembleWork.OnWorkResumed -= WorkResumed;
            disassembleWork.OnDeleted += WorkPaused;
            structure.OnStructureDestroyed += RemoveStructure;
        }

        /// <summary>
        /// Wraps around: with three structures, index 2 yields index 0. Anything that is not a
        /// listed structure is returned unchanged.
        /// </summary>
        public IClickable GetNextElement(IClickable currentElement)
        {
            if (currentElement is Structure structure)
            {
                var index = _structuresBeingDeconstructed.IndexOf(structure);
                if (index < 0) return currentElement;

                if (index == _structuresBeingDeconstructed.Count - 1)
                {
                    return _structuresBeingDeconstructed[0];
                }

                return _structuresBeingDeconstructed[index + 1];
            }

            return currentElement;
        }

        public IClickable GetPreviousElement(IClickable currentElement)
        {
            if (currentElement is Structure structure)
            {
                var index = _structuresBeingDeconstructed.IndexOf(structure);
                if (index < 0) return currentElement;

                // At the first element, wraps to the last.
                if (index == 0)
                {
                    return _structuresBeingDeconstructed[_structuresBeingDeconstructed.Count - 1];
                }

                return _structuresBeingDeconstructed[index - 1];
            }

            return currentElement;
        }
    }
}
