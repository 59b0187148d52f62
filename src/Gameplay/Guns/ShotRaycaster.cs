/*
 * Decides whether a shot from this transform to a target point is clear of blocking layers,
 * ignoring hits on the owner's transform. CanShot accepts very close targets at once. Otherwise it
 * repeats the ray test only when the target or the origin has moved beyond sqrPrecision since the
 * cached result, then returns the cached validity. SetEnterable and ExitEnterable move the origin
 * into an enterable object, swap the ignored owner, and then restore the original values. Gizmos
 * draw the cached ray in green or red.
 */
using UnityEngine;

namespace Gameplay.Guns
{
    public class ShotRaycaster : MonoBehaviour
    {
        private readonly struct ShotRaycastResult
        {
            public readonly Vector3 From;
            public readonly Vector3 To;
            public readonly bool Valid;

            public ShotRaycastResult(Vector3 from, Vector3 to, bool valid)
            {
                From = from;
                To = to;
                Valid = valid;
            }
        }

        [SerializeField]
        private Transform ownerTransform;

        [SerializeField]
        private LayerMask blockingLayers;

        /// <summary>
        /// A squared distance, so the default of 5 allows about 2.24 units of movement before a new
        /// ray test.
        /// </summary>
        [SerializeField]
        [Range(0.1f, 20f)]
        private float sqrPrecision = 5f;

        /// <summary>
        /// Only the first five hits are inspected, and a hit on any transform other than the owner
        /// blocks the shot.
        /// </summary>
        private readonly RaycastHit[] _buffer = new RaycastHit[5];

        private Vector3 _originalLocalPosition;
        private Transform _originalOwnerTransform;
        private ShotRaycastResult _result = new ShotRaycastResult(Vector3.zero, Vector3.zero, false);

        private void Awake()
        {
            _originalLocalPosition = transform.localPosition;
            _originalOwnerTransform = ownerTransform;
        }

        private void OnDrawGizmos()
        {
            Gizmos.color = _result.Valid ? Color.green : Color.red;
            Gizmos.DrawRay(_result.From, _result.To - _result.From);
        }

        public bool CanShot(Vector3 target)
        {
            // Any target within a squared distance of 5 (about 2.24 units) counts as shootable
            // without any ray test.
            if ((target - transform.position).sqrMagnitude < 5f)
                return true;

            if (NeedRaycast(target))
                Raycast(target);

            return _result.Valid;
        }

        private bool NeedRaycast(Vector3 target)
        {
            var targetMoved = (_result.To - target).sqrMagnitude > sqrPrecision;
            var originMoved = (transform.position - _result.From).sqrMagnitude > sqrPrecision;
            return targetMoved || originMoved;
        }

        private void Raycast(Vector3 target)
        {
            ClearBuffer();
            var origin = transform.position;
            // Casting both ways catches colliders that a single ray misses, such as one the ray
            // starts inside. The second cast runs only if the first was clear.
            var valid = Raycast(origin, target) && Raycast(target, origin);
            _result = new ShotRaycastResult(origin, target, valid);
        }

        private bool Raycast(Vector3 from, Vector3 to)
        {
            var line = to - from;
            // The ray extends one unit past its end point, so colliders right at the target also
            // block.
            var count = Physics.RaycastNonAlloc(from, line, _buffer, line.magnitude + 1f, blockingLayers.value);
            for (var i = 0; i < count; i++)
                if (_buffer[i].transform != ownerTransform)
                    return false;
            return true;
        }

        private void ClearBuffer()
        {
            for (var i = 0; i < _buffer.Length; i++)
                _buffer[i] = new RaycastHit();
        }

        /// <summary>
        /// Set raycaster to the interior of enterable object. Do not forget to call ExitEnterable
        /// to restore original owner and position after exit.
        /// </summary>
        public void SetEnterable(IShotEnterable shotEnterable)
        {
            ownerTransform = shotEnterable.transform;
            transform.position = shotEnterable.GetShotOrigin();
            // Resetting the cache avoids reusing a result from the old origin. ExitEnterable does
            // not reset it.
            _result = new ShotRaycastResult(Vector3.zero, Vector3.zero, false);
        }
        public void ExitEnterable()
        {
            ownerTransform = _originalOwnerTransform;
            transform.localPosition = _originalLocalPosition;
        }
    }
}
