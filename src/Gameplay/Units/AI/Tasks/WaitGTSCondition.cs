/*
 * Condition that fails on every tick until a countdown, reduced by gameplay delta time, reaches
 * zero, and then succeeds. The countdown is first drawn on awake.
 */
using Controllers.Time;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Gameplay.Units.AI.Tasks
{
    [TaskCategory("Selrozo")]
    [TaskIcon("{SkinColor}WaitIcon.png")]
    public class WaitGTSCondition : Conditional
    {
        public float MinTime;
        public float MaxTime;
        private float _currentTime;

        public override void OnAwake()
        {
            base.OnAwake();

            RestartTime();
        }

        public override TaskStatus OnUpdate()
        {
            _currentTime -= TimeController.GameplayDeltaTime;
            if (_currentTime <= 0)
            {
                return TaskStatus.Success;
            }

            return TaskStatus.Failure;
        }

        /// <summary>
        /// A new random time is drawn only when the countdown has run out. Calling this
        /// mid-countdown leaves the remaining time as it is.
        /// </summary>
        public void RestartTime()
        {

            if (_currentTime <= 0)
            {
                _currentTime = Random.Range(MinTime, MaxTime);
            }
        }
    }
}
