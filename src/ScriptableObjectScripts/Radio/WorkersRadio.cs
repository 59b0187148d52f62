/*
 * Turns worker and building events into radio messages and sends them to RadioController.
 * Construct, injected by Zenject, fetches the resources-out and building-attacked messages to set
 * up two rate-limiting checkers, and maps every ResourceID to its display name. Update then ticks
 * both checkers each frame, so Construct must run first. Each Say method gets a RadioTellingInfo
 * from CreateInfo, which looks up the message and starts from its tooltip text. The method then
 * sets position, centering and selection as the event needs and passes it on. Resource-out and
 * building-attacked messages go out only when their checker allows.
 */
using System.Collections.Generic;
using Controllers.Radio;
using Data.Resorces;
using Gameplay.Buildings;
using Gameplay.GameResources;
using Gameplay.Research;
using Gameplay.Rebuilding;
using Gameplay.Units.Characters;
using Radio;
using UnityEngine;
using Zenject;

namespace ScriptableObjectScripts.Radio
{
    public class WorkersRadio : MonoBehaviour
    {
        private RadioController _radioController;
        private RadioMessages _radioMessages;

        private RadioResourceChecker _radioResourceChecker;
        private RadioStructureAttackChecker _radioStructureAttackChecker;
        /// <summary>
        /// Exposed so other code can register and unregister structures. SayBuildingAttacked stays
        /// silent for any structure not added here.
        /// </summary>
        public RadioStructureAttackChecker RadioStructureAttackChecker => _radioStructureAttackChecker;

        [Inject]
        public void Construct(RadioController radioController, RadioMessages radioMessages, ResourcesDataContainer resourcesDataContainer)
        {
            _radioController = radioController;
            _radioMessages = radioMessages;

            RadioMessage radioMessageResourcesOut = _radioMessages.GetRadioMessage(WorkersRadioMessages.rvoice_resources_out);
            _radioResourceChecker = new RadioResourceChecker(radioMessageResourcesOut);

            RadioMessage radioMessageBuildingAttacked = _radioMessages.GetRadioMessage(WorkersRadioMessages.rvoice_building_attacked);
            _radioStructureAttackChecker = new RadioStructureAttackChecker(radioMessageBuildingAttacked);

            // Add throws ArgumentException if two resources share a ResourceType.
            foreach (Data.Resorces.ResourceData resourceData in resourcesDataContainer.Resources)
            {
                _resourceNamesDictionary.Add(resourceData.ResourceType, resourceData.GetName());
            }
        }

        /// <summary>
        /// Counts both limiters down by gameplay time every frame. While idle, their timers keep
        /// dropping below zero.
        /// </summary>
        private void Update()
        {
            _radioResourceChecker.UpdateResourceChecker();
            _radioStructureAttackChecker.UpdateStructureAttackChecker();
        }

        private void TellOnRadio(RadioTellingInfo radioTellingInfo)
        {
            _radioController.TellOnRadio(radioTellingInfo);
        }

        public void SayAreaWorkDone()
        {
            TellOnRadio(CreateInfo(WorkersRadioMessages.rvoice_areawork_done));
        }

        public void SayHqDown()
        {
            TellOnRadio(CreateInfo(WorkersRadioMessages.rvoice_hq_down));
        }

        /// <summary>
        /// Skips null structures, generated structures and the headquarters. A Building gets the
        /// building-built message and any other Structure gets the foundations message; in both
        /// cases the camera centers on the structure and selects it.
        /// </summary>
        public void SayBuildingBuilt(Structure structure)
        {
            if (structure == null || structure.IsGenerated || structure is Building { IsHq: true })
                return;

            WorkersRadioMessages workersRadioMessages = structure  is Building ?  WorkersRadioMessages.rvoice_building_built : WorkersRadioMessages.rvoice_foundations_built ;

            RadioTellingInfo radioTellingInfo = CreateInfo(workersRadioMessages);
            radioTellingInfo.PositionToShow = structure.transform.position;
            radioTellingInfo.SelectAfterCentering = true;
            radioTellingInfo.CenterOnPosition = true;

            TellOnRadio(radioTellingInfo);
        }

        /// <summary>
        /// Filters out null, generated and IsDeadapting structures before consulting the
        /// per-structure limiter, so filtered calls do not reset its timer.
        /// </summary>
        public void SayBuildingAttacked(Structure structure)
        {
            if (structure == null || structure.IsGenerated || structure.IsDeadapting)
                return;

            if (_radioStructureAttackChecker.CanNotify(structure))
            {
                var radioTellingInfo = CreateInfo(WorkersRadioMessages.rvoice_building_attacked);
                radioTellingInfo.PositionToShow = structure.transform.position;
                radioTellingInfo.SelectAfterCentering = true;
                radioTellingInfo.CenterOnPosition = true;
                TellOnRadio(radioTellingInfo);
            }
        }

        

        public void SayBuildingLost(Structure structure)
        {
            if (structure == null || structure.IsGenerated)
                return;

            // Checks IsHq through the building's Draft. For a non-Building the expression is null,
            // which does not equal true, so non-buildings are still reported.
            if ((structure as Building)?.Draft.IsHq == true)
            {
                return;
            }

            var radioTellingInfo = CreateInfo(WorkersRadioMessages.rvoice_building_lost);
            radioTellingInfo.PositionToShow = structure.transform.position;
            radioTellingInfo.SelectAfterCentering = true;
            radioTellingInfo.CenterOnPosition = true;
            TellOnRadio(radioTellingInfo);
        }

        /// <summary>
        /// Replaces the default text with the tooltip, a colon and the name. For example, tooltip
        /// "Research done" and name "Armor" give "Research done: Armor". The research ID is
        /// attached as well.
        /// </summary>
        public void SayResearchComplete(string researchName, ResearchID research)
        {
            RadioTellingInfo radioTellingInfo = CreateInfo(WorkersRadioMessages.rvoice_research_complete);
            radioTellingInfo.ModifiedMessage = radioTellingInfo.RadioMessage.GetTooltipText() + ": " + researchName;
            radioTellingInfo.ResearchID = research;

            TellOnRadio(radioTellingInfo);
        }

        /// <summary>
        /// Sent without a position, so the centering and selection flags stay false.
        /// </summary>
        public void SayWorkerNoFoodWarning()
        {
            TellOnRadio(CreateInfo(WorkersRadioMessages.rvoice_worker_nofood_warning));
        }

        public void SayWorkerNoFoodDead()
        {
            TellOnRadio(CreateInfo(WorkersRadioMessages.rvoice_worker_nofood_dead));
        }

        /// <summary>
        /// Centers on the position without selecting, unlike the structure messages.
        /// </summary>
        public void SayWorkerScavengingInfected(Vector3 position)
        {
            RadioTellingInfo radioTellingInfo = CreateInfo(WorkersRadioMessages.rvoice_worker_scavenging_infected);
            radioTellingInfo.PositionToShow = position;
            radioTellingInfo.CenterOnPosition = true;
            TellOnRadio(radioTellingInfo);
        }

        public void SayWorkerUnderAttack(Vector3 position)
        {
            RadioTellingInfo radioTellingInfo = CreateInfo(WorkersRadioMessages.rvoice_worker_under_attack);
            radioTellingInfo.PositionToShow = position;
            radioTellingInfo.CenterOnPosition = true;
            TellOnRadio(radioTellingInfo);
        }

        /// <summary>
        /// Unlike the other position-based worker messages, this one also selects after centering.
        /// </summary>
        public void SayWarehouseFull(Vector3 position)
        {
            RadioTellingInfo radioTellingInfo = CreateInfo(WorkersRadioMessages.rvoice_worker_warehouse_full);
            radioTellingInfo.PositionToShow = position;
            radioTellingInfo.CenterOnPosition = true;
            radioTellingInfo.SelectAfterCentering = true;
            TellOnRadio(radioTellingInfo);
        }

        /// <summary>
        /// Sends nine messages in a fixed sequence through the same path as real events, with no
        /// rate limit applied.
        /// </summary>
        public void MakeTestLog()
        {
            TellOnRadio(CreateInfo(WorkersRadioMessages.rvoice_worker_scavenging_infected));
            TellOnRadio(CreateInfo(WorkersRadioMessages.rvoice_worker_nofood_dead));
            TellOnRadio(CreateInfo(WorkersRadioMessages.rvoice_worker_scavenging_infected));
            TellOnRadio(CreateInfo(WorkersRadioMessages.rvoice_worker_nofood_dead));
            TellOnRadio(CreateInfo(WorkersRadioMessages.rvoice_worker_nofood_dead));
            TellOnRadio(CreateInfo(WorkersRadioMessages.rvoice_worker_nofood_dead));
            TellOnRadio(CreateInfo(WorkersRadioMessages.rvoice_worker_scavenging_infected));
            TellOnRadio(CreateInfo(WorkersRadioMessages.rvoice_worker_scavenging_infected));
            TellOnRadio(CreateInfo(WorkersRadioMessages.rvoice_worker_scavenging_infected));
        }

        /// <summary>
        /// Filled once in Construct from the resources container and read by SayResourceOut.
        /// </summary>
        private Dictionary<ResourceID, string> _resourceNamesDictionary = new Dictionary<ResourceID, string>();

        /// <summary>
        /// The name is looked up only after the limiter allows, and the lookup throws
        /// KeyNotFoundException for a resource absent from the container. The text becomes tooltip,
        /// space, name.
        /// </summary>
        public void SayResourceOut(ResourceID resourceID, Vector3 position)
        {
            if (_radioResourceChecker.CanNotify(resourceID))
            {
                var radioTellingInfo = CreateInfo(WorkersRadioMessages.rvoice_resources_out);

                var resourceName = _resourceNamesDictionary[resourceID];
                radioTellingInfo.ModifiedMessage = radioTellingInfo.RadioMessage.GetTooltipText() + " " + resourceName;
                
                radioTellingInfo.PositionToShow = position;
                radioTellingInfo.CenterOnPosition = true;
                radioTellingInfo.SelectAfterCentering = true;
                TellOnRadio(radioTellingInfo);
            }
        }

        /// <summary>
        /// Centers on the character's position at call time, without selecting.
        /// </summary>
        public void SayMissingPath(Character character)
        {
            RadioTellingInfo radioTellingInfo = CreateInfo(WorkersRadioMessages.rvoice_worker_missing_path);
            radioTellingInfo.PositionToShow = character.transform.position;
            radioTellingInfo.CenterOnPosition = true;
            TellOnRadio(radioTellingInfo);
        }
        
        /// <summary>
        /// Every message starts with its tooltip text as ModifiedMessage. The lookup throws
        /// KeyNotFoundException when the id has no message.
        /// </summary>
        private RadioTellingInfo CreateInfo(WorkersRadioMessages radioMassageIdWorker)
        {
            RadioTellingInfo message = new RadioTellingInfo()
            {
                RadioMessage = _radioMessages.GetRadioMessage(radioMassageIdWorker)
            };
            message.ModifiedMessage = message.RadioMessage.GetTooltipText();
            return message;
        }
    }
}
