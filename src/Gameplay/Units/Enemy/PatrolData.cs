/*
 * Holds a patrol range and an origin position; both change only through their setter methods and
 * are read through properties.
 */
using UnityEngine;

namespace Gameplay.Units.Enemy
{
    public class PatrolData
    {
        private float _patrolRange;

        public float PatrolRange => _patrolRange;
        
        public Vector3 OriginalPosition { get; private set; }


        public void SetPatrolRange(float patrolRange)
        {
            _patrolRange = patrolRange;
        }

        public void SetOriginalPosition(Vector3 position)
        {
            OriginalPosition = position;
        }
    }
}
