/*
 * Pause layer used for popups: it freezes the active game camera, sets the expedition tiler's
 * pause flag and pauses cursors, and revert undoes each in the same order.
 */
using Cameras;
using Expedition;
using GameInput;

namespace Controllers.Pausing
{
	internal class PopupPauseLayer : PauseLayer
	{
		private readonly CursorsManager _cursorsManager;
		private readonly ExpeditionGridController _gridController;

		public PopupPauseLayer(CursorsManager cursorsManager, ExpeditionGridController gridController)
		{
			_cursorsManager = cursorsManager;
			_gridController = gridController;
		}

		public override void ApplyPause()
		{
			GameCamera.Active.PauseGameCamera();
			_gridController.PauseTiler = true;
			_cursorsManager.Pause();
		}

		public override void RevertPause()
		{
			GameCamera.Active.UnpauseGameCamera();
			_gridController.PauseTiler = false;
			_cursorsManager.Unpause();
		}
	}
}
