/*
 * Retries a Movement's path on gameplay time while armed. Start records the current time and arms
 * the handler, Stop disarms it, and CustomUpdate (run from Movement.CustomUpdate) calls Repath
 * whenever more than 5 seconds have passed since the last start or repath.
 */
using Controllers;
using Controllers.Time;

namespace Gameplay.Units.Movements
{
    public class RepathOverTimeHandler : IUpdatable
    {
        private const int IntervalGt = 5;
        private readonly Movement _movement;

        private float _lastTimeRepathGt;
        private bool _enable;

        public RepathOverTimeHandler(Movement movement)
        {
            _movement = movement;
        }

        public void Start()
        {
            _enable = true;
            _lastTimeRepathGt = TimeController.GameplayTime;
        }

        public void Stop()
        {
            _enable = false;
        }

        public void CustomUpdate()
        {
            if (!_enable)
            {
                return;
            }

            if (TimeController.GameplayTime - _lastTimeRepathGt > IntervalGt)
            {
                _lastTimeRepathGt = TimeController.GameplayTime;
                _movement.Repath();
            }
        }
    }
}
