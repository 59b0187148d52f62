/*
 * Placement object driven by a cursor, which sets its position and base yaw. RotateLeft and
 * RotateRight accumulate an extra yaw at 100 degrees per second of frame time. SetRotation adds
 * that extra yaw to the angle it is given, while the rotate methods set the rotation to the extra
 * yaw alone. Subclasses decide what a cursor release does and raise OnPlaced through
 * InvokeOnPlaced.
 */
using UnityEngine;

namespace Gameplay.Rebuilding.Walls
{
    public abstract class PlaceableObject : ValidatableStructure, IPlaceableValidateableCursor
    {
        public event System.Action<Structure> OnPlaced;
        private const int RotateVelocity = 100;
        /// <summary>
        /// Extra yaw in degrees, kept across SetRotation calls so that manual turning survives
        /// cursor moves.
        /// </summary>
        private float _additionalRotation;
       
        public abstract Rect Size { get; }

        public Vector3 GetRotation()
        {
            return transform.localEulerAngles;
        }

        public void RotateLeft()
        {
            // Meant to be called every frame: at 60 fps, one call adds about 1.67 degrees.
            _additionalRotation += RotateVelocity * Time.deltaTime;
            transform.rotation = Quaternion.Euler(0, _additionalRotation, 0);
        }

        public void RotateRight()
        {
            _additionalRotation -= RotateVelocity * Time.deltaTime;
            transform.rotation = Quaternion.Euler(0, _additionalRotation, 0);
        }

        public void SetPosition(Vector3 position)
        {
            transform.position = position;
        }

        public void SetRotation(float rotation)
        {
            transform.rotation = Quaternion.Euler(0, rotation + _additionalRotation, 0);
        }

        public abstract void OnCursorReleased(bool placeObject);

        private Vector3 RotateAroundPoint(Vector3 point, Vector3 pivot, Quaternion angle)
        {
            return angle * (point - pivot) + pivot;
        }

        protected void InvokeOnPlaced()
        {
            OnPlaced?.Invoke(this);
        }
    }
}
