/*
 * Pause layer for UI screens: it pauses transmissions and deactivates the info panels, and revert
 * resumes transmissions and reactivates the panels.
 */
using TransmissionSystem;

namespace Controllers.Pausing
{
	internal class UIPauseLayer : PauseLayer
	{
		private readonly TransmissionManager _transmissionManager;
		private readonly InfoPanelController _infoPanelController;

		public UIPauseLayer(TransmissionManager transmissionManager, InfoPanelController infoPanelController)
		{
			_transmissionManager = transmissionManager;
			_infoPanelController = infoPanelController;
		}

		public override void ApplyPause()
		{
			_transmissionManager.Pause();
			_infoPanelController.Deactivate();
		}

		public override void RevertPause()
		{
			_transmissionManager.Unpause();
			_infoPanelController.Activate();
		}
	}
}
