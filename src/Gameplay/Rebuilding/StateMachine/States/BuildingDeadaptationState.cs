/*
 * Drives a building's deadaptation. Enter creates and starts a deadaptation work sized from the
 * draft, registers it with the building and the controller, hooks its done, deleted and resumed
 * events, and asks for workers. When the work finishes, the building is cleared and moved to
 * Abandoned. When it is deleted with no progress, the building returns to Completed. Exit stops
 * the audio and force-deletes the work if it is still current. The shared data is unsubscribed
 * from controllers only when leaving for Abandoned.
 */
using Audio;
using Gameplay.Buildings;
using Gameplay.Core;
using Gameplay.Units.Player.Workers;
using Gameplay.Units.Player.Workers.WorkSystem;
using Gameplay.Units.Player.Workers.WorkSystem.Signals;
using Gameplay.Units.Player.Workers.WorkSystem.Works;
using Gameplay.Units.Workers;
using Gameplay.Units.Workers.WorkSystem.Works;
using UI.InfoPanels.WorksPanels;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

namespace Gameplay.Rebuilding.StateMachine.States {
	public class BuildingDeadaptationState : StructureState {
		private readonly Building _building;
		private readonly SignalBus _signalBus;
		private readonly Audio.AudioManager _audioManager;
		private readonly EconomyConfig _economyConfig;
		private readonly DeadaptationWorkController _deadaptationWorkController;
		private readonly DeadaptationWork.Factory _deadaptationWorkFactory;
		private readonly Controllers.InfoPanelController _infoPanelController;
		private readonly BuildingDestructionConfig _buildingDestructionConfig;
		
		public override StructureStateType StateType => StructureStateType.Deadaptation;

		public BuildingDeadaptationState(Building building, SignalBus signalBus, AudioManager audioManager,
			EconomyConfig economyConfig, DeadaptationWork.Factory deadaptationWorkFactory,
			DeadaptationWorkController deadaptationWorkController, BuildingDestructionConfig buildingDestructionConfig, Controllers.InfoPanelController infoPanelController) {
			_building = building;
			_signalBus = signalBus;
			_audioManager = audioManager;
			_economyConfig = economyConfig;
			_deadaptationWorkFactory = deadaptationWorkFactory;
			_deadaptationWorkController = deadaptationWorkController;
			_buildingDestructionConfig = buildingDestructionConfig;
			_infoPanelController = infoPanelController;
		}

		/// <summary>
		/// The work is built before the icon is set, so SetIcon and the later steps see the
		/// building's new deadaptation work.
		/// </summary>
		public override void Enter(StructureStateType previousState = StructureStateType.None) {
			InitializeDeadaptationWork();
			SetIcon();
			_building.BuildingMaterialChanger.SetShowingAdaptationProgress(true);
			_audioManager.DeadaptationWorkPlayer.OnWorkStarted(_building);
			_building.RefreshInfoPanelIfShowing();
			_building.SetBuildingElementsStyle(false, false);
		}

		public override void Exit(StructureStateType nextState) {
			_audioManager.DeadaptationWorkPlayer.OnWorkFinished(_building);
			ClearDeadaptationWork();
			if (nextState == StructureStateType.Abandoned) {
				StateMachineSharedData.UnsubscribeFromControllers();
			}
		}

		/// <summary>
		/// Order matters: the work is started and handed to the building before the events are read
		/// through _building.DeadaptationWork, and workers are requested only after the workplace
		/// is active.
		/// </summary>
		private void InitializeDeadaptationWork() {
			DeadaptationWork deadaptationWork = CreateDeadaptationWork();
			deadaptationWork.StartWork();
			_building.InitializeDeadaptationWork(deadaptationWork);

			_deadaptationWorkController.AddStructure(_building);
			_building.DeadaptationWork.OnDone += HandleDone;
			_building.DeadaptationWork.OnDeleted += HandleDelete;
			_building.DeadaptationWork.OnWorkResumed += HandleResume;

			deadaptationWork.ActivateWorkplace();
			SendAssignWorkersSignal();
		}

		private DeadaptationWork CreateDeadaptationWork()
		{
			var workersCount = _building.CountMaxDeadaptWorkersFromDraft();
			var workTime = _building.GetTimeToDeadapt();

			return _deadaptationWorkFactory.Create(_building, workTime, workersCount);
		}

		/// <summary>
		/// ChangeTo(Abandoned) runs this state's Exit, which plays the finish sound again,
		/// force-deletes the work if it is still current and unsubscribes the shared data.
		/// </summary>
		private void HandleDone(WorkBase workBase) {
			_audioManager.DeadaptationWorkPlayer.OnWorkFinished(_building);
			if (_infoPanelController.CurrentDisplayedPanel is DeadaptWorkPanel &&
			    ((DeadaptWorkPanel)_infoPanelController.CurrentDisplayedPanel).Structure == _building) {
				_infoPanelController.CloseCurrentPanel(_infoPanelController.CurrentDisplayedPanel);
			}
			
			_building.DestroyReason = DestroyReason.Deadapted;
			if (_building.Outline) {
				_building.Outline.DisableOutline();
			}

			_building.RemoveAllCharactersFromInside();
			_building.StateMachine.ChangeTo(StructureStateType.Abandoned);
			_building.PrintLogWithStructureAction("Deadaptation completed");
		}
		
		/// <summary>
		/// No progress (0 or below) means the work never advanced: handlers are detached, the work
		/// is deleted and the building goes back to Completed. The following Exit finds CurrentWork
		/// null and skips the force delete. With some progress, only CurrentWork is cleared and the
		/// work stays attached, so a later resume can continue it.
		/// </summary>
		private void HandleDelete(WorkBase work) {
			_building.Outline.SetAsSelected();
			_audioManager.DeadaptationWorkPlayer.OnWorkFinished(_building);
			if (_building.DeadaptationWork.Progress <= 0.0f) {
				_deadaptationWorkController.RemoveStructure(_building);
				_building.CurrentWork = null;
				_building.ShowProperInfoPanel();
				_building.DeadaptationWork.OnDeleted -= HandleDelete;
				_building.DeadaptationWork.OnDone -= HandleDone;
				_building.DeadaptationWork.OnWorkResumed -= HandleResume;
				_building.DeleteDeadaptationWork(work);
				_building.StateMachine.ChangeTo(StructureStateType.Completed);
			}
			else {
				_building.CurrentWork = null;
			}
		}

		/// <summary>
		/// Restores what a delete with progress cleared: icon, current work and outline. Workers
		/// are then requested again.
		/// </summary>
		private void HandleResume(WorkBase work) {
			_building.StructureIcon.SetActive(true);
			_building.StructureIcon.SetConstructingColors();
			_building.CurrentWork = _building.DeadaptationWork;
			_building.Outline.SetAsAdaptationInProgress();
			SendAssignWorkersSignal();
		}

		private void SetIcon() {
			_building.SetStructureIcon(_buildingDestructionConfig.deadaptationIcon);
			_building.StructureIcon.OnDeadaptationStart();
		}

		/// <summary>
		/// The worker request is capped by the economy config. For example, a draft maximum of 8
		/// with a cap of 5 sends 5, and a negative count sends 0.
		/// </summary>
		private void SendAssignWorkersSignal() {
			var workersCount = _building.CountMaxDeadaptWorkersFromDraft();
			int maxAutoAssignWorkers = _economyConfig.maxAutoAssignWorkers;
			_signalBus.Fire(new AssignWorkersSignal(_building.DeadaptationWork,
				Mathf.Clamp(workersCount, 0, maxAutoAssignWorkers)));
		}

		private void ClearDeadaptationWork() {

			// The work is force-deleted only while it is still the building's current work. A done
			// or deleted work that already left CurrentWork null is skipped.
			if (_building.CurrentWork != null && _building.CurrentWork == _building.DeadaptationWork) {

				_building.DeadaptationWork.ForceDelete();
				_building.CurrentWork = null;

			}
		}
		
	}
	
	
}
