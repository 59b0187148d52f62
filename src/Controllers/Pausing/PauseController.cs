/*
 * Stacks three pause layers so that higher pauses include lower ones: a popup pause also pauses
 * gameplay, and a UI pause also pauses gameplay and popups. Only the layer that was requested is
 * pushed. Lower layers are applied without being pushed when they are not already on the stack.
 * The unpause methods pop and revert layers, and revert the implicit ones when nothing else needs
 * them. The game summary layer is applied on its own and never enters the stack.
 */
using System.Collections.Generic;
using System.Linq;
using Audio;
using Controllers.Time;
using Expedition;
using Gameplay.MapLayers;
using GameInput;
using ModestTree;
using TransmissionSystem;
using UnityEngine;
using Zenject;

namespace Controllers.Pausing
{
	public class PauseController
	{
		private readonly GameplayPauseLayer _gameplayPauseLayer;
		private readonly PopupPauseLayer _popupPauseLayer;
		private readonly UIPauseLayer _uiPauseLayer;
		private readonly GameSummaryPauseLayer _gameSummaryPauseLayer;
		/// <summary>
		/// Holds only explicitly requested layers; the Contains checks use it to decide whether
		/// implicit layers must be applied or reverted.
		/// </summary>
		private readonly Stack<PauseLayer> _appliedPauses;
		/// <summary>
		/// Because implicit layers are not pushed, this is false after PausePopup alone even though
		/// gameplay is paused.
		/// </summary>
		public bool IsGameplayPaused => _appliedPauses.Contains(_gameplayPauseLayer);
		public bool IsPopupPaused => _appliedPauses.Contains(_popupPauseLayer);
		public bool IsUIPaused => _appliedPauses.Contains(_uiPauseLayer);

		[Inject]
		public PauseController(TimeChangerController timeChanger, CursorsManager cursorsManager,
			InfoPanelController infoPanelController, TransmissionManager transmissionManager,
			ViewLayerSwitch viewLayerSwitch, AudioManager audioManager, SoundEffectsHandler sfxManager,
			ExpeditionGridController gridController)
		{
			_appliedPauses = new Stack<PauseLayer>();
			_gameplayPauseLayer = new GameplayPauseLayer(timeChanger, audioManager, sfxManager);
			_popupPauseLayer = new PopupPauseLayer(cursorsManager, gridController);
			_uiPauseLayer = new UIPauseLayer(transmissionManager, infoPanelController);
			_gameSummaryPauseLayer = new GameSummaryPauseLayer(timeChanger, cursorsManager, infoPanelController,
				transmissionManager, viewLayerSwitch);
		}

		public void PauseGameplay()
		{
			ApplyGameplayPauseLayer();
			_appliedPauses.Push(_gameplayPauseLayer);
		}

		public void PausePopup()
		{
			if (!_appliedPauses.Contains(_gameplayPauseLayer))
			{
				ApplyGameplayPauseLayer();
			}

			ApplyPopupPauseLayer();
			_appliedPauses.Push(_popupPauseLayer);
		}

		public void PauseUI()
		{
			if (!_appliedPauses.Contains(_gameplayPauseLayer))
			{
				ApplyGameplayPauseLayer();
			}

			if (!_appliedPauses.Contains(_popupPauseLayer))
			{
				ApplyPopupPauseLayer();
			}

			_uiPauseLayer.ApplyPause();
			_appliedPauses.Push(_uiPauseLayer);
		}

		public void UnpauseGameplay()
		{
			_gameplayPauseLayer.RevertPause();
			// The whole stack is emptied, but only the gameplay layer is reverted.
			_appliedPauses.Clear();
		}

		public void UnpausePopup()
		{
			if (_appliedPauses.Count == 0)
			{
				return;
			}

			// Pops only when a popup pause is on top; otherwise the call does nothing.
			if (_appliedPauses.Peek() is PopupPauseLayer)
			{
				_appliedPauses.Pop();
				_popupPauseLayer.RevertPause();
				// Gameplay was applied implicitly by the popup, so it is reverted here unless it
				// was pushed on its own or another popup is still open.
				if (!_appliedPauses.Contains(_gameplayPauseLayer) && !_appliedPauses.Contains(_popupPauseLayer))
				{
					_gameplayPauseLayer.RevertPause();
				}
			}
		}

		public void UnpauseUI()
		{
			if (_appliedPauses.Count == 0)
			{
				return;
			}

			// The top entry is popped whatever its type; it is reverted only when it is the UI
			// layer.
			var poppedPauseLayer = _appliedPauses.Pop();
			if (poppedPauseLayer is UIPauseLayer)
			{
				poppedPauseLayer.RevertPause();
				// Example: PauseUI from an unpaused state applies gameplay, popup and UI but
				// pushes only UI, so after the pop the stack is empty and both implicit layers are
				// reverted.
				if (_appliedPauses.IsEmpty())
				{
					_popupPauseLayer.RevertPause();
					_gameplayPauseLayer.RevertPause();
					return;
				}

				// Example: PauseGameplay then PauseUI leaves gameplay under UI; unpausing the UI
				// reverts the implicit popup layer and keeps gameplay paused.
				if (_appliedPauses.Peek() is GameplayPauseLayer)
				{
					if (!(_appliedPauses.Peek() is PopupPauseLayer))
					{
						_popupPauseLayer.RevertPause();
					}
				}
			}
		}

		public void PauseGameSummary()
		{
			// Not pushed, so IsGameplayPaused and the unpause methods do not see it.
			_gameSummaryPauseLayer.ApplyPause();
		}

		private void ApplyPopupPauseLayer()
		{
			_popupPauseLayer.ApplyPause();
		}

		private void ApplyGameplayPauseLayer()
		{
			_gameplayPauseLayer.ApplyPause();
		}
	}
}
