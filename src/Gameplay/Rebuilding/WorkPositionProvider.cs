/*
 * Hands out the configured transform positions in round-robin order, wrapping to the first after
 * the last. With three transforms, calls return indexes 0, 1, 2, 0. An empty array throws on the
 * first call.
 */
using UnityEngine;

namespace Gameplay.Rebuilding
{
    public class WorkPositionProvider : MonoBehaviour
    {
        [SerializeField] private Transform[] _positions;

        private int _lastPosition;

        public Vector3 GetPosition()
        {
            Vector3 position = _positions[_lastPosition].position;
            _lastPosition++;

            if (_lastPosition >= _positions.Length)
                _lastPosition = 0;

            return position;
        }
    }
}
