/*
 * Checks every registered structure about every three seconds of frame time, pushes a matching
 * notification to its icon, and then raises OnNotificationUpdated. A structure with current work
 * gets at most one of no-workers or no-resources, tried in that order. A structure without work is
 * only checked for a full stockroom. The no-path check runs in both cases, so a structure can
 * receive two notifications in one tick. The public Should... checks answer the same questions for
 * other callers.
 */
using System;
using System.Collections.Generic;
using Controllers;
using Gameplay.Buildings;
using Gameplay.GameResources;
using Gameplay.Units.Characters;
using UnityEngine;
using Zenject;

namespace Gameplay.Rebuilding.Notifications
{
    public class StructureNotificator : MonoBehaviour
    {
        public event Action OnNotificationUpdated;
        
        /// <summary>
        /// A List keeps duplicates: a structure added twice is checked twice, and each
        /// RemoveStructure call removes one entry.
        /// </summary>
        private readonly List<Structure> _structures = new List<Structure>();

        private const float TimeTickValue = 3f;

        private StockroomsController _stockroomsController;
        private ScriptableObjectScripts.Radio.WorkersRadio _workersRadio;
        
        /// <summary>
        /// This starts at zero, so the first Update with a positive deltaTime runs a check at once.
        /// </summary>
        private float _currTime;

        [Inject]
        public void Construct(StockroomsController stockroomsController, ScriptableObjectScripts.Radio.WorkersRadio workersRadio)
        {
            _stockroomsController = stockroomsController;
            _workersRadio = workersRadio;
        }
        
        private void Update()
        {
            _currTime -= Time.deltaTime;

            if (_currTime < 0)
            {
                CheckStructuresConditions();
                
                // The timer is reset to a full 3 seconds rather than carrying the overshoot, so
                // ticks drift slightly later than every 3 seconds.
                _currTime = TimeTickValue;
                OnNotificationUpdated?.Invoke();
            }
        }
        
        public void AddStructure(Structure structure)
        {
            _structures.Add(structure);
        }

        public void RemoveStructure(Structure structure, DestroyReason destroyReason)
        {
            _structures.Remove(structure);
        }

        private void CheckStructuresConditions()
        {
            // The list must not change while this foreach runs, so a check must not lead to
            // AddStructure or RemoveStructure.
            foreach (var structure in _structures)
            {
                CheckConditionsForStructure(structure);
            }
        }

        private void CheckConditionsForStructure(Structure structure)
        {
            if (structure.CurrentWork != null) //need resources or workers
            {
                if (ShouldShowNoWorkers(structure))
                {
                    ShowNotification(structure, NotificationType.NoWorkers);
                }
                else if (ShouldShowNoResources(structure, out ResourceID needResource))
                {
                    ShowNotification(structure, NotificationType.NoResources, needResource);
                }
            }
            else
            {
                if (ShouldShowSpaceInStockroom(structure))
                {
                    ShowNotification(structure, NotificationType.NoStockroomSpace);
                }
            }

            if (ShouldShowNoPath(structure))
            {
                ShowNotification(structure, NotificationType.NoPath);
            }
        }

        public bool ShouldShowNoWorkers(Structure structure)
        {
            if (structure.CurrentWork == null)
                return false;
            
            return structure.CurrentWork.GetNeedWorkers();
        }

        /// <summary>
        /// Reports a path problem if any worker of the current work lacks a path, or if a resident
        /// of the building has no job and its movement reports a failed path.
        /// </summary>
        public bool ShouldShowNoPath(Structure structure)
        {
            bool noWorkPath = structure.CurrentWork != null && structure.CurrentWork.AllWorkersHavePath() == false;
            if (noWorkPath == true)
                return true;

            if (structure is Building building)
            {
                // A missing resident list is logged and counts as no path problem.
                if(building.LivingCitizens == null)
                    Debug.LogError("building.LivingCitizens == null. DraftId:" + building.Draft.Id + " BuildingID " + building.Id);
                else
                {
                    foreach (Character citizen in building.LivingCitizens)
                    {
                        
                        if (!citizen.WorkModule.HasWork && citizen.Movement != null && citizen.Movement.PathFailed)
                            return true;
                        // A jobless resident without Movement is logged and skipped, not counted
                        // as a path failure.
                        if (!citizen.WorkModule.HasWork && citizen.Movement == null)
                            Debug.LogError("citizen.Movement == null. DraftId:" + building.Draft.Id + " BuildingID " + building.Id + " citizen.IsDead" + citizen.IsDead());
                    }
                }
            }

            return false;
        }

        public bool ShouldShowNoResources(Structure structure, out ResourceID needResource)
        {
            if (structure.CurrentWork == null)
            {
                needResource = ResourceID.None;
                return false;
            }

            // ResourceID.None means nothing is missing; any other value names the resource to
            // report.
            needResource = structure.CurrentWork.GetNeedResource();

            return needResource != ResourceID.None;
        }

        public bool ShouldShowSpaceInStockroom(Structure structure)
        {
            // Only stockrooms qualify. They count as full when no free space for a crate remains.
            return _stockroomsController.IsStockroom(structure) && structure.ResourcesContainer.HasFreeSpaceForCrate == false;
        }

        /// <summary>
        /// Without an icon nothing happens, including the radio message. Each tick withdraws and
        /// then shows the given type again, so a lasting condition is re-shown every few seconds.
        /// </summary>
        private void ShowNotification(Structure structure, NotificationType notificationType, ResourceID resourceID = ResourceID.None)
        {
            if (structure.StructureIcon != null)
            {
                if (resourceID != ResourceID.None)
                {
                    _workersRadio.SayResourceOut(resourceID, structure);
                }
                
                structure.StructureIcon.StructureIconAnimatorManager.WithdrawPreviousNotification(notificationType);
                structure.StructureIcon.StructureIconAnimatorManager.ShowNotification(notificationType, resourceID);
            }
        }
    }
}
