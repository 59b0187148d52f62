/*
 * Asks the Movement on the same object to repath after graph updates, but only while its
 * PathFinder is enabled, the character is a worker and the destination has not been reached. The
 * Movement is fetched from the same object; the Character must be assigned in the inspector.
 */
using Gameplay.Units.Characters;
using Pathfinding;
using UnityEngine;

namespace Gameplay.Units.Movements
{
    public class RepathModifier : GraphModifier
    {
        [SerializeField] private Character _character;
        [SerializeField] private Movement _movement;

        protected override void Awake()
        {
            _movement = GetComponent<Movement>();
        }

        public override void OnGraphsPostUpdate()
        {
            if (!_movement.PathFinder.enabled)
            {
                return;
            }

            if (!_character.IsWorker)
            {
                return;
            }

            if (!_movement.HasReachedDestination())
            {
                _movement.Repath();
            }
        }

        private void OnValidate()
        {
            _movement = GetComponent<Movement>();
        }
    }
}
