/*
 * Keeps the list of PointerAim objects that want direction pointers, and turns each aim's world
 * position into a 2D direction relative to the active game camera.
 */
using System.Collections.Generic;
using Gameplay.Units;
using Gameplay.Units.Characters;
using MapOperator.Runtime.Utils.Extensions;
using UI.DistancePointer;
using UnityEngine;

namespace Controllers
{
    public class DistancePointerController : MonoBehaviour
    {
        public readonly List<PointerAim> PointerAims = new List<PointerAim>();
        private Transform _cameraTransform;

        private void Awake()
        {
            // The camera transform is cached once in Awake, so if the active game camera changes
            // later, this component does not pick up the change.
            _cameraTransform = Cameras.GameCamera.Active.transform;
        }

        public void Subscribe(PointerAim pointerAim) => PointerAims.Add(pointerAim);

        public void Unsubscribe(PointerAim pointerAim) => PointerAims.Remove(pointerAim);

        public Vector2 CountAimDirection(PointerAim pointerAim)
        {
            Vector2 direction = (pointerAim.transform.position - _cameraTransform.position).ToVector2XZ();
            // Rotating the flat XZ offset about Z by the camera's yaw makes the direction relative
            // to where the camera faces. Normalizing keeps only the direction, and an aim straight
            // under the camera gives a zero vector.
            return (Quaternion.Euler(0, 0, _cameraTransform.eulerAngles.y) * (Vector3)direction).normalized;
        }
    }
}
