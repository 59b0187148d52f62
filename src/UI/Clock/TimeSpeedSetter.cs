/*
 * Single entry point for player time changes, guarded by two locks. The gameplay lock blocks every
 * pause and speed request, while the speed lock only refuses Medium and Fast. A Pause request
 * pauses gameplay through the PauseController. Any other speed first leaves the pause and then
 * hands the speed to the TimeChangerController.
 */
using Controllers.Pausing;
using Controllers.Time;

namespace UI.Clock
{
    public class TimeSpeedSetter
    {
        private readonly PauseController       _pauseController;
        private readonly TimeChangerController _timeChangerController;

        public bool IsGameplayTimeChangingLocked { get; private set; }
        public bool IsSpeedChangingLocked { get; private set; }

        public TimeSpeedSetter(PauseController pauseController, TimeChangerController timeChangerController)
        {
            _pauseController = pauseController;
            _timeChangerController = timeChangerController;
        }

        public void ChangeGameplayPauseState()
        {
            // The speed lock is not checked here, so pausing and unpausing still work while only
            // speed changes are blocked.
            if (IsGameplayTimeChangingLocked)
                return;
            
            // The toggle reads the controller's own paused flag rather than a local copy, so a
            // pause set elsewhere is respected.
            if (_pauseController.IsGameplayPaused)
                _pauseController.UnpauseGameplay();
            else
                PauseGame();
        }
        
        private void PauseGame()
        {
            _pauseController.PauseGameplay();
        }

        public void SetNormalSpeed()
        {
            TrySetTimeSpeed(TimeSpeedType.Normal);
        }

        public void SetMediumSpeed()
        {
            TrySetTimeSpeed(TimeSpeedType.Medium);
        }

        public void SetFastSpeed()
        {
            TrySetTimeSpeed(TimeSpeedType.Fast);
        }

        public void BlockTimeChanging() =>
            IsGameplayTimeChangingLocked = true;

        public void UnblockTimeChanging() =>
            IsGameplayTimeChangingLocked = false;

        public void TrySetTimeSpeed(TimeSpeedType timeSpeedType)
        {
            if (IsGameplayTimeChangingLocked)
                return;

            if (IsSpeedChangingLocked)
            {
                // The speed lock still lets Normal and Pause through, so the game can still be
                // paused or slowed down.
                if (timeSpeedType is TimeSpeedType.Medium or TimeSpeedType.Fast)
                    return;
            }

            if (timeSpeedType is TimeSpeedType.Pause)
            {
                PauseGame();
            }
            else
            {
                // Unpausing happens before the speed is set; the early return only skips repeating
                // the same SetSpeedMultiplier call below.
                if (_pauseController.IsGameplayPaused)
                {
                    _pauseController.UnpauseGameplay();
                    _timeChangerController.SetSpeedMultiplier(timeSpeedType);
                    return;
                }
                
                _timeChangerController.SetSpeedMultiplier(timeSpeedType);
            }
        }

        /// <summary>
        /// This flag is separate from BlockTimeChanging, and both are checked independently; the
        /// gameplay lock wins when both are set.
        /// </summary>
        public void BlockChangingToSpeedGame() =>
            IsSpeedChangingLocked = true;

        public void UnblockChangingToSpeedGame() =>
            IsSpeedChangingLocked = false;
    }
}
