/*
 * Runs a building's completed state on top of the shared complete-state logic. Enter sets
 * capacity, ends scavenging, shows reinforced windows and creates the works the draft's modules
 * call for: research, forecast, squad capacity, treatment and healing sub-works, and chimney smoke
 * for wood-burning production. Exit undoes the module works and the squad limit before the base
 * exit, then clears the adaptation flag and destroys the smoke. The base class holds the
 * production work this class reads after base.Enter.
 */
using Gameplay.Buildings;
using Gameplay.Production;
using Gameplay.Research;
using Gameplay.Units;
using Gameplay.Units.Player.Workers;
using Gameplay.Units.Workers;
using Gameplay.Units.Workers.WorkSystem.Signals;
using Gameplay.Units.Workers.WorkSystem.Works;
using Gameplay.Weather;
using MapOperator.Runtime.MapObjects;
using UI.InfoPanels.WorksPanels;
using UnityEngine;
using Zenject;
using Building = Gameplay.Buildings.Building;

namespace Gameplay.Rebuilding.StateMachine.States {
	public class BuildingCompleteState : CompleteState {
		private readonly Building _building;
		private readonly ResearchWork.Factory _researchWorkFactory;
		private readonly Weather.ForecastWork.Factory _forecastWorkFactory;
		private readonly SquadsController _squadsController;
		private readonly WorkersController _workersController;
		private Smoke _chimneySmoke;
		private readonly Smoke.Factory _smokeFactory;

		public BuildingCompleteState(Building building, ProductionWork.Factory productionWorkFactory,
			DefenseWork.Factory defenceWorkFactory, ResearchWork.Factory researchWorkFactory, SignalBus signalBus,
			SquadsController squadsController, WorkersController workersController,
			Weather.ForecastWork.Factory forecastWorkFactory, Smoke.Factory smokeFactory) : base(building,
			productionWorkFactory, defenceWorkFactory, signalBus) {
			_building = building;
			_researchWorkFactory = researchWorkFactory;
			_squadsController = squadsController;
			_workersController = workersController;
			_forecastWorkFactory = forecastWorkFactory;
			_smokeFactory = smokeFactory;
		}

		/// <summary>
		/// Research and forecast both assign CurrentWork, so if a draft has both modules, the
		/// forecast work ends up current because it is created second.
		/// </summary>
		public override void Enter(StructureStateType previousState = StructureStateType.None) {
			StateMachineSharedData.SetCapacityToBuilding();
			_building.InitializeAndEndScavengeWork(false);
			_building.BuildingMaterialChanger.SetAdaptationCompleted(true);
			_building.BuildingMaterialChanger.BrokenWindowsSetter(false);
			_building.BuildingMaterialChanger.EnforcedWindowsSetter(true);
			_building.StructureIcon.ClickableMonoBehaviour.AddOnReleasedSecondaryAction(_building
				.OnReleasedSecondaryICursor);
			_building.PartialBuildingHandler.RefreshPartialValue();
			
			if (_building.Draft.HasResearchModule) {
				CreateResearch();
			}
			
			if (_building.Draft.HasWeatherModule) {
				CreateForecastWork();
			}

			if (_building.Draft.HasSquadCreationModule) {
				_squadsController.IncreaseMaxSquadsCount(_building);
			}

			// The inherited flag is cleared before the base entry, and this method refreshes the
			// info panel itself as its last step.
			_refreshInfoPanel = false;
			_building.DestroyPois();
			// The sub-works and smoke below read _building.ProductionWork, so they come after the
			// base entry.
			base.Enter(previousState);

			if (_building.Draft.HasProductionModule) {
				if (_building.Draft.HasSoldiersTreatmentModule) {
					_building.TreatmentSubWork = new TreatmentSubWork(_building);
					_signalBus.Fire(new SubWorkCreatedSignal {subWork = _building.TreatmentSubWork});
				}

				if (_building.Draft.HasWorkersTreatmentModule) {
					_building.HealingSubWork = new HealingSubWork(_building, _workersController);
					_signalBus.Fire(new SubWorkCreatedSignal {subWork = _building.HealingSubWork});
				}

				// Smoke is added only when the production uses wood and the raw building has a
				// roof element whose draft type matches the literal string; otherwise no smoke is
				// created.
				if (_building.ProductionWork.IsUsingWood()) {
					RoofElement roofElement =
						_building.RawBuilding.RoofElements.Find(x => x.Draft.Type == "Chimmney");
					if (roofElement != null) {
						_chimneySmoke = _smokeFactory.Create(_building.ProductionWork);
						_chimneySmoke.transform.SetParent(roofElement.GameObject.transform);
						// The smoke is parented to the chimney and raised by the element's
						// half-height (bounds extents.y) above its position, so it sits at the top
						// of the chimney.
						_chimneySmoke.transform.position = roofElement.Position + new Vector3(0,
							roofElement.Bounds.extents.y, 0);
					}
				}
			}
			
			// A partial value of 1 or more, for example 1.0, passes true as the first style flag;
			// a partly built value such as 0.6 passes false.
			if (_building.PartialBuildingHandler.CurrentPartialValue >= 1f) {
				_building.SetBuildingElementsStyle(true, false);
			}
			else {
				_building.SetBuildingElementsStyle(false, false);
			}
			
			_building.RefreshInfoPanelIfShowing();
		}

		/// <summary>
		/// Module checks use the current draft, so they match what Enter created only if the draft
		/// is unchanged while the state is active.
		/// </summary>
		public override void Exit(StructureStateType nextState) {
			if (_building.Draft.HasResearchModule) {
				RemoveResearch();
			}

			if (_building.Draft.HasWeatherModule) {
				RemoveForecastWork();
			}

			if (_building.Draft.HasSquadCreationModule) {
				_squadsController.DecreaseMaxSquadCount(_building);
			}

			base.Exit(nextState);
			_building.BuildingMaterialChanger.SetAdaptationCompleted(false);
			if (_chimneySmoke != null) {
				Object.Destroy(_chimneySmoke.gameObject);
			}
		}

		private void CreateResearch() {
			_building.ResearchWork = _researchWorkFactory.Create(_building);
			_building.CurrentWork = _building.ResearchWork;
		}

		private void CreateForecastWork() {
			_building.ForecastWork = _forecastWorkFactory.Create(_building);
			_building.CurrentWork = _building.ForecastWork;
		}

		/// <summary>
		/// CurrentWork is cleared before the research work is deleted; the null-conditional covers
		/// a building that never got a research work.
		/// </summary>
		private void RemoveResearch() {
			_building.CurrentWork = null;
			_building.ResearchWork?.DeleteWork();
		}

		private void RemoveForecastWork() {
			_building.CurrentWork = null;
			_building.ForecastWork?.DeleteWork();
		}
	}
}
