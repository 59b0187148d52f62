/*
 * Pause layer that stops game time, gameplay audio and sound effects, and restores all three on
 * revert.
 */
using Audio;
using Controllers.Time;

namespace Controllers.Pausing
{
	internal class GameplayPauseLayer : PauseLayer
	{
		private readonly TimeChangerController _timeChanger;
		private readonly AudioManager _audioManager;
		private readonly SoundEffectsHandler _sfxManager;

		public GameplayPauseLayer(TimeChangerController timeChanger, AudioManager audioManager,
			SoundEffectsHandler sfxManager)
		{
			_timeChanger = timeChanger;
			_audioManager = audioManager;
			_sfxManager = sfxManager;
		}

		public override void ApplyPause()
		{
			_timeChanger.Pause();
			_audioManager.PauseGameplaySound();
			_sfxManager.Pause();
		}

		public override void RevertPause()
		{
			// Time resumes at the last speed in use rather than at a fixed speed.
			_timeChanger.RevertToLastTimeSpeed();
			_audioManager.UnpauseGameplaySound();
			_sfxManager.Unpause();
		}
	}
}
