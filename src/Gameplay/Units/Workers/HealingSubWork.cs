/*
 * Heals every worker listed by WorkersController during daylight hours. The rate grows with the
 * number of doctors staffing this building. Adding or removing a worker on the base work raises
 * OnHealingSpeedChanged.
 */
using System;
using Controllers.Time;
using Gameplay.Buildings;
using Gameplay.Units.Player.Workers;
using Gameplay.Units.Workers.WorkSystem;

namespace Gameplay.Units.Workers
{
    public class HealingSubWork : SubWork
    {
        public event Action OnHealingSpeedChanged;

        /// <summary>
        /// Recomputed on each read from the draft's per-doctor hourly rate, so it follows the
        /// current worker count and is zero with no workers.
        /// </summary>
        public float HealingSpeed => _building.Draft.HealingPerDoctorPerHour * _baseWork.Workers.Count;

        private readonly WorkersController _workersController;

        public HealingSubWork(Building building, WorkersController workersController) : base(building)
        {
            _workersController = workersController;

            _baseWork.OnWorkerRemoved += InvokeHealingSpeedChange;
            _baseWork.OnWorkerAdded += InvokeHealingSpeedChange;
        }

        public override void CustomUpdate()
        {
            base.CustomUpdate();

            if (TimeController.Hour > TimeController.SunsetHour || TimeController.Hour < TimeController.SunriseHour) return;

            // t is real seconds per game hour, so delta / t is the game hours passed; e.g. a 240 s
            // day gives t = 10, and a 0.02 s frame at speed 6 adds 0.012 HP.
            var t = TimeController.DayLengthInSeconds / 24;

            for (var i = 0; i < _workersController.Workers.Count; i++)
            {
                if (!_workersController.Workers[i].Health.IsMaxWithNoTolerance)
                {
                    _workersController.Workers[i].Health.AddHp(TimeController.GameplayDeltaTime / t * HealingSpeed);
                }
            }
        }

        private void InvokeHealingSpeedChange(Characters.Character worker)
        {
            OnHealingSpeedChanged?.Invoke();
        }
    }
}
