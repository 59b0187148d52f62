/*
 * Countdown that Reset sets and UpdateTimer lowers by gameplay delta time; it starts ended and
 * freezes while paused.
 */
using Controllers.Time;

namespace Controllers.Radio
{
    public class RadioCooldownTimer
    {
        private float _timeValue;
        public bool IsCooldownEnded => _timeValue <= 0f;

        public void Reset(float cooldown)
        {
            _timeValue = cooldown;
        }

        public void UpdateTimer()
        {
            _timeValue -= TimeController.GameplayDeltaTime;
        }
    }
}
