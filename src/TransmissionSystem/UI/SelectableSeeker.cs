/*
 * Finds a center-selectable object at a world point by casting a short ray straight down onto it
 * and returning the first buffered hit that carries an ICenterSelectable component.
 */
using Gameplay.Units.Interfaces;
using JetBrains.Annotations;
using UnityEngine;

namespace TransmissionSystem.UI
{
    public class SelectableSeeker
    {
        /// <summary>
        /// At most five hits are examined per cast.
        /// </summary>
        private readonly RaycastHit[] _buffer = new RaycastHit[5];
        private ICenterSelectable _foundedSelectable;

        [CanBeNull]
        public ICenterSelectable TryFindSelectableAt(Vector3 position)
        {
            Raycast(position);

            return _foundedSelectable;
        }
        
        private void Raycast(Vector3 target)
        {
            // Clearing resets any entries the cast does not overwrite; a default hit has no
            // collider and is skipped below.
            ClearBuffer();

            // The ray starts 50 units above the target and, with the extra 1 unit of length, ends
            // 1 unit below it.
            var origin = target + new Vector3(0, 50, 0);
            var delta = target - origin;
            Physics.RaycastNonAlloc(origin, delta, _buffer, delta.magnitude + 1f);
            foreach (var hit in _buffer)
            {
                if (hit.collider != null)
                {
                    if (hit.collider.gameObject.TryGetComponent(out ICenterSelectable selectable))
                    {
                        _foundedSelectable = selectable;
                        return;
                    }
                }
            }
        }

        private void ClearBuffer()
        {
            for (var i=0; i<_buffer.Length; i++)
            {
                _buffer[i] = new RaycastHit();
            }

            _foundedSelectable = null;
        }
    }
}
