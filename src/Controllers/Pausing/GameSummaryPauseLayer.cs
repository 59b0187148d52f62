/*
 * Stops the game for a summary view: ApplyPause sets gameplay speed to zero, pauses the active
 * camera, the cursors and transmissions, then hides all info panels and view layers. RevertPause
 * is empty, so this layer never undoes that state itself.
 */
using Cameras;
using Controllers.Time;
using GameInput;
using Gameplay.MapLayers;
using TransmissionSystem;

namespace Controllers.Pausing
{
    internal class GameSummaryPauseLayer : PauseLayer
    {
        private const float GameSummaryPausingTime = 10f;
        private readonly TimeChangerController _timeChanger;
        private readonly CursorsManager _cursorsManager;
        private readonly TransmissionManager _transmissionManager;

        private readonly InfoPanelController _infoPanelController;

        private readonly ViewLayerSwitch _viewLayerSwitch;

        public GameSummaryPauseLayer(TimeChangerController timeChanger, CursorsManager cursorsManager,
            InfoPanelController infoPanelController, TransmissionManager transmissionManager,
            ViewLayerSwitch viewLayerSwitch)
        {
            _timeChanger = timeChanger;
            _cursorsManager = cursorsManager;
            _transmissionManager = transmissionManager;
            _infoPanelController = infoPanelController;
            _viewLayerSwitch = viewLayerSwitch;
        }

        public override void ApplyPause()
        {
            // Speed 0 is set directly instead of through TimeChangerController.Pause, so the
            // previous speed is not cached. Animators are also set to 0, and the pause sound is
            // skipped.
            _timeChanger.SetSpeedMultiplier(0, true, false);
            GameCamera.Active.PauseGameCamera();
            _cursorsManager.Pause();
            _transmissionManager.Pause();

            _infoPanelController.HideAllPanels();
            _viewLayerSwitch.HideAllLayers(true);
        }

        public override void RevertPause()
        {
        }
    }
}
