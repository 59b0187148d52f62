/*
 * Action that waits for a random duration between MinTime and MaxTime, drawn anew on each start.
 * It counts down with gameplay delta time and stays Running until the timer drops below zero.
 */
using BehaviorDesigner.Runtime.Tasks;
using Controllers.Time;
using UnityEngine;

namespace Gameplay.Units.AI.Tasks
{
    [TaskCategory("Selrozo")]
    [TaskIcon("{SkinColor}WaitIcon.png")]
    public class WaitGTS : Action
    {
        public float MinTime;
        public float MaxTime;
        private float _currentTime;

        public override void OnStart()
        {
            _currentTime = Random.Range(MinTime, MaxTime);
        }

        public override TaskStatus OnUpdate()
        {
            _currentTime -= TimeController.GameplayDeltaTime;
            if (_currentTime >= 0)
            {
                return TaskStatus.Running;
            }

            return TaskStatus.Success;
        }
    }
}
