/*
 * Puts a building into its abandoned state. On entry it swaps in a cached abandoned draft and
 * name, shows broken windows, zeroes adaptation and partial-build progress, restarts any build
 * work, shows or creates point-of-interest icons, clears health, sizes the resource container and
 * drops the structure icon. While the state is active, a scavenge handler destroys those points of
 * interest, and Exit removes that handler.
 */
using Gameplay.Buildings;
using Gameplay.Core;
using UnityEngine;
using Zenject;

namespace Gameplay.Rebuilding.StateMachine.States {
	public class BuildingAbandonedState : StructureState {
		private readonly Building _building;
		private PlaceableObjectDraft _abandonedDraft;

		public override StructureStateType StateType => StructureStateType.Abandoned;

		public BuildingAbandonedState(Building building) {
			_building = building;
		}

		public override void Enter(StructureStateType previousState = StructureStateType.None) {
			// The abandoned draft is fetched from the shared data on the first entry only, and
			// later entries reuse it.
			if (_abandonedDraft == null) {
				_abandonedDraft = StateMachineSharedData.GetAbandonBuildingDraft(_building);
			}

			_building.Draft = _abandonedDraft;
			_building.StructureName = _abandonedDraft.GetNameBuilding();
			_building.Collider.enabled = true;
			_building.BuildingMaterialChanger.BrokenWindowsSetter(true);
			_building.BuildingMaterialChanger.EnforcedWindowsSetter(false);
			_building.BuildingMaterialChanger.SetAdaptationValue(0);
			_building.PartialBuildingHandler.SetCurrentPartialValue(0);

			if (_building.BuildStructureWork != null) {
				_building.BuildStructureWork.Restart(true);
			}

			if (_building.ShouldCreatePoi()) {
				if (!_building.HasPoiIcons) {
					_building.CreatePoiIcon();
				}
				else {
					_building.ActivatePois();
				}
			}

			if (_building.Health != null) {
				_building.ClearHealth();
			}

			// Added on each Enter and removed in Exit, so the scavenge handler is attached only
			// while this state is current.
			_building.OnScavenged += DeactivatePoiIconsPermanently;
			// Capacity is computed from the abandoned draft just assigned above, using the
			// building volume and a factor of 1.
			_building.StructureResourceContainer.SetCapacity(_building.Draft.GetCapacity(_building.Volume, 1f), false);
			_building.AddCratesFromDropContainer();
			if (_building.StructureIcon != null) {
				Object.Destroy(_building.StructureIcon.gameObject);
				_building.ClearStructureIcon();
			}

			_building.RefreshAllResourceIcons();
		}

		public override void Exit(StructureStateType nextState) {
			_building.OnScavenged -= DeactivatePoiIconsPermanently;
		}

		private void DeactivatePoiIconsPermanently(IScavengable building) {
			_building.DestroyPois();
		}
	}
}
