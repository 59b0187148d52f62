/*
 * Base deconstruction flow for any structure. Entry creates the deconstruct work through an
 * overridable factory call, registers the structure with the deconstruct controller, hooks the
 * done, resume and delete events, activates the workplace and requests workers. Deleting the work
 * with zero progress cancels deconstruction and returns to the previous state; deleting it partway
 * only releases it, so it can resume later. Finishing destroys the structure, and subclasses
 * override these hooks to change that.
 */
using Gameplay.Units.Player.Workers.WorkSystem;
using Gameplay.Units.Player.Workers.WorkSystem.Signals;
using Gameplay.Units.Workers.WorkSystem;
using Gameplay.Units.Workers.WorkSystem.Works;
using UI.InfoPanels.WorksPanels;
using UnityEngine;
using Zenject;

namespace Gameplay.Rebuilding.StateMachine.States
{
    public class DeconstructingState : StructureState
    {
        /// <summary>
        /// Protected so subclasses can fire their own worker signals with the same bus and cap.
        /// </summary>
        protected readonly SignalBus SignalBus;
        protected readonly EconomyConfig EconomyConfig;
        private readonly Structure _structure;
        protected readonly Audio.AudioManager _audioManager;
        protected readonly DeconstructWork.Factory _deconstructWorkFactory;
        private readonly BuildingDestructionConfig _buildingDestructionConfig;
        private readonly DeconstructWorkController _deconstructWorkController;
        protected readonly Controllers.InfoPanelController _infoPanelController;
        public override StructureStateType StateType => StructureStateType.Deconstructing;

        public DeconstructingState(
            Structure structure,
            SignalBus signalBus,
            DeconstructWork.Factory deconstructWorkFactory,
            DeconstructWorkController deconstructWorkController,
            Audio.AudioManager audioManager,
            EconomyConfig economyConfig,
            BuildingDestructionConfig buildingDestructionConfig,
            Controllers.InfoPanelController infoPanelController)
        {
            _structure = structure;
            SignalBus = signalBus;
            _audioManager = audioManager;
            _deconstructWorkFactory = deconstructWorkFactory;
            _deconstructWorkController = deconstructWorkController;
            EconomyConfig = economyConfig;
            _buildingDestructionConfig = buildingDestructionConfig;
            _infoPanelController = infoPanelController;
        }

        public override void Enter(StructureStateType previousState = StructureStateType.None)
        {
            InitDeconstructWork();
            SetupIcon();
            _audioManager.DeconstructWorkPlayer.OnWorkStarted(_structure);
            StateMachineSharedData.SubscribeToControllers();
            // Outline is used without a null check, unlike the icon, so the structure must have an
            // Outline when this state is entered.
            _structure.Outline.SetAsAdaptationInProgress();
        }

        public override void Exit(StructureStateType nextState)
        {
            _audioManager.DeconstructWorkPlayer.OnWorkFinished(_structure);
            StateMachineSharedData.UnsubscribeFromControllers();
        }

        private void InitDeconstructWork()
        {
            // The work is stored on the structure before the handlers subscribe through
            // _structure.DeconstructWork. The worker signal is sent only after the workplace is
            // active.
            var work = CreateDeconstructWork();
            _structure.InitializeDeconstructWork(work);
            _deconstructWorkController.AddStructure(_structure);
            _structure.DeconstructWork.OnDone += HandleDone;
            _structure.DeconstructWork.OnWorkResumed += HandleResumeWork;
            _structure.DeconstructWork.OnDeleted += HandleDeconstructDeleted;
            _structure.DeconstructWork.ActivateWorkplace();
            SendAssignWorkersSignal();
        }

        /// <summary>
        /// The default limits come from the draft; overriding states may pass other values.
        /// </summary>
        protected virtual DeconstructWork CreateDeconstructWork()
        {
            return _deconstructWorkFactory.Create(_structure, _structure.Draft.DeconstructTimeGTS,
                _structure.Draft.MaxDeconstructionWorkers);
        }

        protected virtual void SetupIcon()
        {
            if (_structure.StructureIcon != null)
            {
                _structure.StructureIcon.SetIcon(_buildingDestructionConfig.deconstructionIcon);
                _structure.StructureIcon.SetActive(true);
                _structure.StructureIcon.SetConstructingColors();
            }
        }

        protected virtual void HandleDeconstructDeleted(WorkBase work)
        {
            _structure.Outline.SetAsSelected();
            _audioManager.DeconstructWorkPlayer.OnWorkFinished(_structure);
            // Zero progress means nothing was taken down, so the work is torn down fully and the
            // machine returns to PreviousState. The handlers are detached before the work is
            // deleted and before the state changes.
            if (_structure.DeconstructWork.Progress <= 0)
            {
                _deconstructWorkController.RemoveStructure(_structure);
                _structure.CurrentWork = null;
                _structure.ShowProperInfoPanel();
                _structure.DeconstructWork.OnDeleted -= HandleDeconstructDeleted;
                _structure.DeconstructWork.OnWorkResumed -= HandleResumeWork;
                _structure.DeconstructWork.OnDone -= HandleDone;
                _structure.DeleteDeconstructionWork(work);
                _structure.StateMachine.ChangeTo(_structure.StateMachine.PreviousState.StateType);
            }
            else
            {
                // With some progress, the work is only released as current. Its handlers stay
                // attached, so OnWorkResumed can later reach HandleResumeWork.
                _structure.CurrentWork = null;
            }

            // In both cases the icon animation restarts and the icon stays hidden until work
            // resumes.
            if (_structure.StructureIcon != null)
            {
                _structure.StructureIcon.StructureIconAnimator.Restart();
                _structure.StructureIcon.SetActive(false);
            }
        }

        /// <summary>
        /// Mirrors Enter for a paused work: the icon returns with constructing colours, the work
        /// becomes current again and workers are requested anew.
        /// </summary>
        protected virtual void HandleResumeWork(DisassembleWork disassembleWork)
        {
            if (_structure.StructureIcon != null)
            {
                _structure.StructureIcon.SetActive(true);
                _structure.StructureIcon.SetConstructingColors();
            }
            _structure.CurrentWork = _structure.DeconstructWork;
            _structure.Outline.SetAsAdaptationInProgress();
            _audioManager.DeconstructWorkPlayer.OnWorkStarted(_structure);
            SendAssignWorkersSignal();
        }

        protected virtual void HandleDone(WorkBase work)
        {
            _audioManager.DeconstructWorkPlayer.OnWorkFinished(_structure);
            // Closes the demolish panel only when it is showing this structure.
            if (_infoPanelController.CurrentDisplayedPanel != null)
            {
                if (_infoPanelController.CurrentDisplayedPanel is DemolishWorkPanel demolishWorkPanel)
                {
                    if (demolishWorkPanel.Structure == _structure)
                    {
                        _infoPanelController.CloseCurrentPanel(demolishWorkPanel);
                    }
                }
            }

            _structure.RestoreNavigation();
            _structure.PrintLogWithStructureAction("Deconstruction completed");
            // The icon's GameObject is destroyed separately, before the structure's own
            // GameObject.
            if (_structure.StructureIcon != null)
                Object.Destroy(_structure.StructureIcon.gameObject);
            Object.Destroy(_structure.gameObject);
        }

        protected virtual void SendAssignWorkersSignal()
        {
            // For example, MaxDeconstructionWorkers 10 with maxAutoAssignWorkers 4 requests 4
            // workers; a value of 0 requests none.
            int maximumWorkers = Mathf.Clamp(_structure.Draft.MaxDeconstructionWorkers, 0,
                EconomyConfig.maxAutoAssignWorkers);
            SignalBus.Fire(new AssignWorkersSignal(_structure.DeconstructWork, maximumWorkers));
        }
    }
}
