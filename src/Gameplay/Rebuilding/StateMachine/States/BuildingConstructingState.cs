/*
 * Handles a building while it is under construction, adding to the shared constructing logic.
 * Enter sets capacity, hides points of interest, refreshes resource icons, applies the
 * constructing style and waits for the build work to finish so it can add emblems. Leaving for the
 * abandoned state resets partial-build and adaptation progress.
 */
using Gameplay.Units.Player.Workers.WorkSystem;
using Gameplay.Buildings;
using Zenject;

namespace Gameplay.Rebuilding.StateMachine.States {
	public class BuildingConstructingState : ConstructingState {
		private readonly Building _building;

		public BuildingConstructingState(Building building, SignalBus signalBus,
			Controllers.StockroomsController stockroomsController, Audio.AudioManager audioManager) : base(building,
			signalBus, stockroomsController, audioManager) {
			this._building = building;
		}

		public override void Enter(StructureStateType previousState = StructureStateType.None) {
			base.Enter(previousState);
			StateMachineSharedData.SetCapacityToBuilding();

			// The handler removes itself when it first runs, so emblems are considered once per
			// build work.
			_building.BuildWork.OnDone += AddEmblems;
			_building.DeactivatePois();
			_building.RefreshAllResourceIcons();
			_building.SetBuildingElementsStyle(false, true);
		}
		
		private void AddEmblems(WorkBase obj) {
			_building.BuildWork.OnDone -= AddEmblems;
			// Emblems are added only when the draft asks for them and the emblem content is
			// unlocked in the save data.
			if (_building.Draft.AddEmblem) {
				if (!SaveHandler.SaveData.ContentStateController.IsContentUnlocked("emblem")) {
					return;
				}
				
				_building.AddEmblems();
			}
		}

		public override void Exit(StructureStateType nextState) {
			base.Exit(nextState);
			// Only a move to Abandoned resets progress; other next states keep the partial value
			// and the adaptation display.
			if (nextState == StructureStateType.Abandoned) {
				_building.PartialBuildingHandler.SetCurrentPartialValue(0f);
				_building.BuildingMaterialChanger.SetAdaptationValue(0f);
				_building.BuildingMaterialChanger.SetShowingAdaptationProgress(false);
			}
		}

		protected override void InstantiateStructureIcon() {
			_building.SetStructureIcon(_building.Draft.PoiSprite);
		}
	}
}
