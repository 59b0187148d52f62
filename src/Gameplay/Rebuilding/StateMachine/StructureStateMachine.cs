/*
 * Holds one structure's states by type and switches between them. The factory builds a machine for
 * either a building or a placeable structure and registers the state objects that kind supports,
 * all sharing one StateMachineSharedData. ChangeTo records the previous state, sets the new one,
 * calls the old state's Exit and the new state's Enter (or EnterSilently), then fires a
 * state-changed signal and event. The by-type setters change the references without calling Enter
 * or Exit and without any notification.
 */
using System;
using System.Collections.Generic;
using Gameplay.Buildings;
using Gameplay.Rebuilding.StateMachine.Signals;
using Gameplay.Rebuilding.StateMachine.States;
using JetBrains.Annotations;
using UnityEngine;
using Zenject;

namespace Gameplay.Rebuilding.StateMachine {
	[Serializable]
	public class StructureStateMachine {
		private readonly Structure _structure;

		/// <summary>
		/// One state object per type, reused each time that type is entered.
		/// </summary>
		private readonly Dictionary<StructureStateType, StructureState>
			_structureStates = new Dictionary<StructureStateType, StructureState>();

		private readonly StateMachineSharedData _stateMachineSharedData;
		private readonly SignalBus _signalBus;
		public StateMachineSharedData StateMachineSharedData { get; private set; }

		/// <summary>
		/// These checks dereference the current state directly and need a state to be set first.
		/// IsCompleted, IsPlacing and IsAbandoned return false when no state is set.
		/// </summary>
		public bool IsConstructing => _currentState.StateType == StructureStateType.Constructing;
		public bool IsCompleted => _currentState?.StateType == StructureStateType.Completed;
		public bool IsRepairing => _currentState.StateType == StructureStateType.Repairing;
		public bool IsExtraAdapting => _currentState.StateType == StructureStateType.ExtraAdapting;
		public bool IsRuined => _currentState.StateType == StructureStateType.Ruined;
		public bool IsDeconstructing => _currentState.StateType == StructureStateType.Deconstructing;
		public bool IsPlacing => _currentState?.StateType == StructureStateType.Placing;
		public bool IsDeadapting => _currentState.StateType == StructureStateType.Deadaptation;

		public bool IsAbandoned => _currentState?.StateType == StructureStateType.Abandoned;

		public StructureState CurrentState => _currentState;
		public StructureState PreviousState => _previousState;

		/// <summary>
		/// A single signal instance is reused: its Structure is reassigned before every fire.
		/// </summary>
		private readonly StructureStateChangedSignal _structureStateChangedSignal = new StructureStateChangedSignal();

		public event Action<Structure> OnStateChanged;

		public StructureStateMachine(Structure structure, StateMachineSharedData stateMachineSharedData,
			SignalBus signalBus) {
			_structure = structure;
			_stateMachineSharedData = stateMachineSharedData;
			_signalBus = signalBus;
		}

		/// <summary>
		/// Dictionary.Add throws if a state of the same type was already added, so each type can be
		/// registered once.
		/// </summary>
		public void AddState(StructureState state) {
			_structureStates.Add(state.StateType, state);
			state.AddStateMachineSharedData(_stateMachineSharedData);
		}

		/// <summary>
		/// The current state is switched before the old state's Exit runs, so code reached from
		/// Exit already sees the new CurrentState. Changing to the type that is already current
		/// exits and re-enters the same object. On the first change there is no previous state, so
		/// Enter gets None and no Exit is called. An unregistered type only logs an error, and the
		/// states, signal and event stay unchanged.
		/// </summary>
		public void ChangeTo(StructureStateType newStateType, bool silently = false) {
			if (_structureStates.TryGetValue(newStateType, out StructureState state)) {
				SetPreviousState(_currentState);

				SetCurrentState(state);
				if (_previousState != null) {
					_previousState.Exit(_currentState.StateType);
					if (silently) {
						_currentState.EnterSilently(_previousState.StateType);
					}
					else {
						_currentState.Enter(_previousState.StateType);
					}
				}
				else if (silently) {
					_currentState.EnterSilently(StructureStateType.None);
				}
				else {
					_currentState.Enter(StructureStateType.None);
				}


				_structureStateChangedSignal.Structure = _structure;
				_signalBus.Fire(_structureStateChangedSignal);
				OnStateChanged?.Invoke(_structure);
			}
			else {
				Debug.LogError("Structure state machine doesnt have state:" + newStateType);
			}
		}

		public bool HasState(StructureStateType stateType) {
			return _structureStates.ContainsKey(stateType);
		}

		private void SetCurrentState(StructureState newState) {
			_currentState = newState;
		}

		private void SetPreviousState(StructureState newState) {
			_previousState = newState;
		}

		/// <summary>
		/// Sets the reference only: no Exit, Enter or signal. An unregistered type is ignored
		/// without a log.
		/// </summary>
		public void SetPreviousStateByType(StructureStateType stateType) {
			if (_structureStates.TryGetValue(stateType, out StructureState state)) {
				SetPreviousState(state);
			}
		}
		

		/// <summary>
		/// Like SetPreviousStateByType, this replaces the current state without calling Enter or
		/// Exit, and does nothing for an unknown type.
		/// </summary>
		public void SetCurrentStateByType(StructureStateType stateType) {
			if (_structureStates.TryGetValue(stateType, out StructureState state)) {
				SetCurrentState(state);
			}
		}

		private StructureState _currentState;
		private StructureState _previousState;

		[UsedImplicitly]
		public class Factory : IFactory<Structure, StructureStateMachine> {
			private readonly SignalBus _signalBus;

			[Inject] private Gameplay.Notifications.Notificator _notificator;
			[Inject] private ScriptableObjectScripts.Radio.WorkersRadio _workersRadio;
			[Inject] private Controllers.StockroomsController _stockroomController;
			[Inject] private Audio.AudioManager _audioManager;
			[Inject] private Production.ProductionWork.Factory _productionWorkFactory;
			[Inject] private Units.Workers.WorkSystem.Works.DefenseWork.Factory _defenceWorkFactory;
			[Inject] private Research.ResearchWork.Factory _researchWorkFactory;
			[Inject] private Units.SquadsController _squadsController;
			[Inject] private Units.Player.Workers.WorkersController _workersController;
			[Inject] private Weather.ForecastWork.Factory _forecastWorkFactory;
			[Inject] private Smoke.Factory _smokeFactory;
			[Inject] private EconomyConfig _economyConfig;
			[Inject] private Units.Workers.WorkSystem.Works.DeconstructWork.Factory _deconstructWorkFactory;
			[Inject] private Units.Workers.WorkSystem.DeconstructWorkController _deconstructWorkController;
			[Inject] private BuildingDestructionConfig _buildingDestructionConfig;
			[Inject] private MapEssentials.Map _map;
			[Inject] private Controllers.InfoPanelController _infoPanelController;
			[Inject] private Units.Workers.WorkSystem.Works.DeadaptationWork.Factory _deadaptationWorkFactory;
			[Inject] private Units.Workers.WorkSystem.Works.DeconstructWork.Factory _deconstructionWorkFactory;
			[Inject] private Units.Player.Workers.WorkSystem.Works.DeadaptationWorkController _deadaptationWorkController;
			[Inject] private Controllers.RuinedAnimationController _ruinedAnimationController;
			public Factory(SignalBus signalBus) {
				_signalBus = signalBus;
			}

			/// <summary>
			/// Any structure that is not a Building is cast to PlaceableStructure. A type that is
			/// neither makes the cast throw InvalidCastException.
			/// </summary>
			public StructureStateMachine Create(Structure structure) {
				if (structure is Building building) {
					return CreateBuildingStateMachine(building); 
				}else {
					return CreatePlaceableStructureStateMachine((PlaceableStructure)structure);
				}
			}

			/// <summary>
			/// Each machine gets its own shared data, which AddState passes to all 11 building
			/// states.
			/// </summary>
			private StructureStateMachine CreateBuildingStateMachine(Building building) {
				StateMachineSharedData data = new StateMachineSharedData(building, _notificator, _workersRadio);
				StructureStateMachine structureStateMachine = new StructureStateMachine(building, data, _signalBus);

				structureStateMachine.AddState(new BuildingAbandonedState(building));
				structureStateMachine.AddState(new BuildingConstructingState(building, _signalBus, _stockroomController,
					_audioManager));
				structureStateMachine.AddState(new BuildingCompleteState(building, _productionWorkFactory,
					_defenceWorkFactory, _researchWorkFactory, _signalBus, _squadsController, _workersController,
					_forecastWorkFactory, _smokeFactory));
				structureStateMachine.AddState(new BuildingRepairingState(building, _stockroomController,
					_economyConfig,
					_signalBus));
				structureStateMachine.AddState(new BuildingRuinedState(building, _workersRadio));
				structureStateMachine.AddState(new BuildingDeconstructingState(building, _signalBus,
					_deconstructWorkFactory, _deconstructWorkController, _audioManager, _economyConfig,
					_buildingDestructionConfig, _infoPanelController));
				structureStateMachine.AddState(new BuildingDemolishingState(building, _map));
				structureStateMachine.AddState(new EmptyState(building));
				structureStateMachine.AddState(new BuildingRubbleState(building, _signalBus));
				structureStateMachine.AddState(new BuildingExtraAdaptingState(building, _signalBus, _stockroomController, _audioManager));
				structureStateMachine.AddState(new BuildingDeadaptationState(building, _signalBus, _audioManager, _economyConfig, _deadaptationWorkFactory, _deadaptationWorkController, _buildingDestructionConfig, _infoPanelController));
				return structureStateMachine;
			}
			
			/// <summary>
			/// Registers 8 states. Abandoned, Rubble, ExtraAdapting and Deadaptation are not among
			/// them, so ChangeTo with those types logs an error for placeables.
			/// </summary>
			private StructureStateMachine CreatePlaceableStructureStateMachine(PlaceableStructure placeableStructure) {
				StateMachineSharedData data = new StateMachineSharedData(placeableStructure, _notificator, _workersRadio);
				StructureStateMachine structureStateMachine = new StructureStateMachine(placeableStructure, data, _signalBus);

				structureStateMachine.AddState(new PlacingState());
				structureStateMachine.AddState(new PlaceableStructureConstructingState(placeableStructure, _signalBus, _stockroomController, _audioManager));
				structureStateMachine.AddState(new CompleteState(placeableStructure, _productionWorkFactory, _defenceWorkFactory, _signalBus));
				structureStateMachine.AddState(new PlaceableStructureRepairingState(placeableStructure ,_stockroomController, _economyConfig, _signalBus));
				structureStateMachine.AddState(new PlaceableStructureRuinedState(placeableStructure, _ruinedAnimationController, _workersRadio));
				structureStateMachine.AddState(new DeconstructingState(placeableStructure, _signalBus, _deconstructionWorkFactory, _deconstructWorkController, _audioManager, _economyConfig, _buildingDestructionConfig, _infoPanelController));
				structureStateMachine.AddState(new DemolishingState());
				structureStateMachine.AddState(new EmptyState(placeableStructure));
				return structureStateMachine;
			}
		}
	}
}
