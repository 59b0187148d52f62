/*
 * Ties one structure's lifetime to the notification and worker-radio services.
 * SubscribeToControllers registers the structure with the Notificator and the radio's attack
 * checker and hooks its destroyed and health-subtracted events; UnsubscribeFromControllers
 * reverses each of those steps. While subscribed, damage makes the radio announce an attack unless
 * the structure is deconstructing, and destruction drops the structure from both services. The
 * capacity methods act only on a Building, using either its partial-building target or an
 * abandoned draft; for any other structure type they do nothing.
 */
using Gameplay.Buildings;
using Gameplay.Notifications;
using Gameplay.Units;
using ScriptableObjectScripts.Radio;
using Zenject;
using Data.Building;
using MapEssentials.Temp;

namespace Gameplay.Rebuilding.StateMachine
{
    public class StateMachineSharedData
    {
        private readonly Structure _structure;
        private readonly Notificator _notificator;
        private readonly WorkersRadio _workersRadio;

        public StateMachineSharedData(Structure structure, Notificator notificator, WorkersRadio workersRadio)
        {
            _structure = structure;
            _notificator = notificator;
            _workersRadio = workersRadio;
        }

        public void SubscribeToControllers()
        {
            _notificator.AddSource(_structure);
            _workersRadio.RadioStructureAttackChecker.AddStructure(_structure);
            _structure.OnStructureDestroyed += HandleStructureDestroyed;
            _structure.Health.OnHealthSubtracted += HandleHealthSubtracted;
        }


        public void UnsubscribeFromControllers()
        {
            _notificator.RemoveSource(_structure);
            _workersRadio.RadioStructureAttackChecker.RemoveStructure(_structure);
            _structure.OnStructureDestroyed -= HandleStructureDestroyed;
            _structure.Health.OnHealthSubtracted -= HandleHealthSubtracted;
        }

        public void HandleStructureBuild()
        {
            _workersRadio.SayBuildingBuilt(_structure);
        }

        public void HandleHealthSubtracted(SubtractionHpReason subtractionHpReason, float f)
        {
            // Damage taken while the state machine reports deconstruction is not announced on the
            // radio.
            if (_structure.StateMachine.IsDeconstructing)
            {
                return;
            }

            _workersRadio.SayBuildingAttacked(_structure);
        }

        public void HandleStructureDestroyed(Structure structure, DestroyReason destroyReason)
        {
            // Destruction removes the structure from both services but leaves its event handlers
            // attached; only UnsubscribeFromControllers detaches them.
            _notificator.RemoveSource(_structure);
            _workersRadio.RadioStructureAttackChecker.RemoveStructure(_structure);
        }

        public void SetCapacityToBuilding()
        {
            var building = _structure as Building;
            // The as-cast yields null for structures that are not a Building, so the
            // null-conditional call skips them.
            building?.UpdateStorage(building.PartialBuildingHandler.TargetValue);
        }

        public void SetAbandonedCapacityToBuilding()
        {
            var building = _structure as Building;
            
            if (building != null)
            {
                var abandonDraft = GetAbandonBuildingDraft(building);
                // Capacity comes from the abandoned draft at the building's Volume with a factor
                // of 1f, and goes straight to the resource container.
                int capacity = abandonDraft.GetCapacity(building.Volume, 1f);
                building.StructureResourceContainer.SetCapacity(capacity);
            }
        }

        public PlaceableObjectDraft GetAbandonBuildingDraft(Building building)
        {
            // Non-interactable buildings get their own abandoned draft; every other scale type
            // shares the general one.
            if (BuildingsDatas.Instance.GetBuildingScaleType(building) == BuildingScaleType.NonInteractable)
            {
                return BuildingsDatas.Instance.GetPlaceableObjectDraftById("bld_abandond_non_interactable");
            }
            
            return BuildingsDatas.Instance.GetPlaceableObjectDraftById("bld_abandoned");
        }
    }
}
