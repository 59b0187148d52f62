/*
 * Connects the clock's pause and speed buttons to the time system in both directions. Clicks go to
 * the TimeSpeedSetter, which applies or refuses them. The panel redraws only when the
 * TimeChangerController raises OnTimeSpeedChange: it first marks the current speed button active,
 * then updates the pause visuals and, while paused, blinks the button of the last speed. Init must
 * be called before any of this, and it starts with Normal marked.
 */
using System.Collections.Generic;
using Controllers.Pausing;
using Controllers.Time;
using UI.Clock;
using UnityEngine;

namespace UI.Clock
{
    public class TimeSpeedPanel : MonoBehaviour
    {
        [SerializeField] private GameObject pauseObj;
        [SerializeField] private GameObject playObj;
        [SerializeField] private TimePauseButton pauseBtn;
        [SerializeField] private TimeSpeedButton normalSpeedBtn;
        [SerializeField] private TimeSpeedButton mediumSpeedBtn;
        [SerializeField] private TimeSpeedButton fastSpeedBtn;
        [SerializeField] private SpeedPanelPausedHandler pausedBottom;

        private TimeChangerController _timeChangerController;
        private TimeSpeedSetter     _timeSpeedSetter;
        
        private readonly List<BaseButtonUI> _buttonsList = new();

        internal void Init(TimeChangerController timeChangerController, TimeSpeedSetter timeSpeedSetter, UIConfig uiConfig)
        {
            _timeChangerController = timeChangerController;
            _timeSpeedSetter = timeSpeedSetter;

            _timeChangerController.OnTimeSpeedChange += SetTimeSpeedUI;
            // Handler order matters. SetTimeSpeedUI deactivates every speed button, which stops
            // blinking, so it must run before SetPausePlayIcon starts a blink; in the reverse
            // order the blink would be cancelled at once.
            _timeChangerController.OnTimeSpeedChange += SetPausePlayIcon;

            normalSpeedBtn.Init(uiConfig);
            mediumSpeedBtn.Init(uiConfig);
            fastSpeedBtn.Init(uiConfig);
            
            // Only the speed buttons go into this list; the pause button keeps its own state
            // through SetUpPause.
            _buttonsList.Add(normalSpeedBtn);
            _buttonsList.Add(mediumSpeedBtn);
            _buttonsList.Add(fastSpeedBtn);

            pauseBtn.OnClicked += HandlePauseBtn;
            normalSpeedBtn.OnClicked += () => HandleSpeedBtnClick(TimeSpeedType.Normal);
            mediumSpeedBtn.OnClicked += () => HandleSpeedBtnClick(TimeSpeedType.Medium);
            fastSpeedBtn.OnClicked += () => HandleSpeedBtnClick(TimeSpeedType.Fast);

            UnselectAll();
            SetNormalSpeedUIActive();
        }

        private void SetTimeSpeedUI()
        {
            UnselectAll();
            
            // If the current speed matches none of the three checks, every speed button stays
            // unselected.
            if (TimeSpeedContainer.IsCurrentSpeedNormal())
                SetNormalSpeedUIActive();
            else if (TimeSpeedContainer.IsCurrentSpeedMedium()) 
                SetMediumSpeedUIActive();
            else if (TimeSpeedContainer.IsCurrentSpeedFast()) 
                SetFastSpeedUIActive();
        }

        private void SetPausePlayIcon()
        {
            pauseBtn.SetUpPause(TimeController.IsPaused);
            pausedBottom.SetState(TimeController.IsPaused);
            
            if (!TimeController.IsPaused)
                return;

            // The blink marks the last speed reported by the controller; any value outside these
            // three cases blinks nothing.
            switch (_timeChangerController.GetLastTimeSpeed())
            {
                case TimeSpeedType.Normal:
                    normalSpeedBtn.Blink();
                    break;
                case TimeSpeedType.Medium:
                    mediumSpeedBtn.Blink();
                    break;
                case TimeSpeedType.Fast:
                    fastSpeedBtn.Blink();
                    break;
            }
        }

        private void UnselectAll()
        {
            foreach (var button in _buttonsList)
            {
                button.Deactivate();
            }
        }

        private void SetNormalSpeedUIActive()
        {
            normalSpeedBtn.Activate();
        }

        private void SetMediumSpeedUIActive()
        {
            mediumSpeedBtn.Activate();
        }

        private void SetFastSpeedUIActive()
        {
            fastSpeedBtn.Activate();
        }

        private void HandlePauseBtn()
        {
            _timeSpeedSetter.ChangeGameplayPauseState();
        }

        private void HandleSpeedBtnClick(TimeSpeedType timeSpeed)
        {
            // The setter may ignore the click while a lock is set, and the buttons change only
            // once the controller raises its event.
            _timeSpeedSetter.TrySetTimeSpeed(timeSpeed);
        }
        
        private void OnDestroy()
        {
            _timeChangerController.OnTimeSpeedChange -= SetPausePlayIcon;
            _timeChangerController.OnTimeSpeedChange -= SetTimeSpeedUI;
        }
    }
}
