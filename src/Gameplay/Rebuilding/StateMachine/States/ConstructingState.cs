/*
 * Drives the construction of a structure. Entry sets up the icon and its click action, gives the
 * structure health, subscribes to shared controllers, then creates and activates the build work
 * and requests workers. Exit stops the build audio and deletes the build work. Only when the next
 * state is Abandoned or Empty does it also drop resources and unsubscribe.
 */
using Gameplay.Buildings;
using Gameplay.Units.Player.Workers.WorkSystem.Signals;
using Gameplay.Units.Workers.WorkSystem.Works;
using GameInput.Interfaces;
using JutsuGamesConfig.Runtime;
using UnityEngine;
using Zenject;

namespace Gameplay.Rebuilding.StateMachine.States
{
    public class ConstructingState : StructureState
    {
        private readonly SignalBus _signalBus;
        private readonly Controllers.StockroomsController _stockroomsController;
        private readonly Audio.AudioManager _audioManager;
        private readonly Structure _structure;
        public override StructureStateType StateType => StructureStateType.Constructing;

        public ConstructingState(
            Structure structure,
            SignalBus signalBus,
            Controllers.StockroomsController stockroomsController,
            Audio.AudioManager audioManager)
        {
            _structure = structure;
            _signalBus = signalBus;
            _stockroomsController = stockroomsController;
            _audioManager = audioManager;
        }

        public override void Enter(StructureStateType previousState = StructureStateType.None)
        {
            InstantiateStructureIcon();
            _structure.AddHealthToStructure();
            StateMachineSharedData.SubscribeToControllers();
            InitBuildWork();
            _audioManager.BuildWorkPlayer.OnWorkStarted(_structure);
        }

        public override void Exit(StructureStateType nextState)
        {
            // On Abandoned or Empty, the resources delivered so far are dropped and the
            // subscriptions end. Any other next state, such as Completed, keeps the controller
            // subscriptions.
            if (nextState == StructureStateType.Abandoned || nextState == StructureStateType.Empty)
            {
                _structure.DropResources();
                StateMachineSharedData.UnsubscribeFromControllers();
            }

            _audioManager.BuildWorkPlayer.OnWorkFinished(_structure);
            ClearBuildWork();
        }

        private void InitBuildWork()
        {
            _structure.InitializeBuildWork(_stockroomsController);
            _structure.BuildWork.ActivateWorkplace();
            var config = Configs.GetConfig<EconomyConfig>();
            var maxWorkers = config.maxAutoAssignWorkers;
            // Requests the draft's max workers clamped to 0..maxAutoAssignWorkers. For example, a
            // draft value of 3 with a cap of 5 requests 3.
            _signalBus.Fire(new AssignWorkersSignal(_structure.BuildWork,
                Mathf.Clamp(_structure.CountMaxWorkersFromDraft(), 0, maxWorkers)));
        }

        /// <summary>
        /// Virtual so subclasses can change how the icon is set up; nothing happens when the
        /// structure has no icon.
        /// </summary>
        protected virtual void InstantiateStructureIcon()
        {
            if (_structure.StructureIcon != null)
            {
                _structure.StructureIcon.SetIcon(_structure.Draft.PoiSprite);
                _structure.StructureIcon.ClickableMonoBehaviour.AddOnReleasedPrimaryAction(_structure
                    .OnReleasedPrimaryICursor);
            }
        }

        private void ClearBuildWork()
        {
            // Runs only while the build work is still the current work. The structure's three
            // handlers are detached before DeleteWork, so none of them is attached when the work
            // is deleted, and CurrentWork is cleared afterwards.
            if (_structure.CurrentWork != null && _structure.CurrentWork == _structure.BuildStructureWork)
            {
                _structure.BuildStructureWork.OnProgressUpdated -= _structure.SetConstructionProgress;
                _structure.BuildStructureWork.OnDeleted -= _structure.DeleteBuildWork;
                _structure.BuildStructureWork.OnDone -= _structure.OnConstructionDone;
                _structure.BuildStructureWork.DeleteWork();
                _structure.CurrentWork = null;
            }
        }
    }
}
