/*
 * Object that a placement cursor moves and rotates, read through its rotation and Rect size. On
 * release it is told whether to place, and OnPlaced carries the resulting Structure.
 */
using System;
using UnityEngine;

namespace Gameplay.Rebuilding
{
    public interface IPlaceableCursorUser
    {
        public Vector3 GetRotation();
        public void SetPosition(Vector3 position);
        public void RotateLeft();
        public void RotateRight();
        public void SetRotation(float rotation);
        public void OnCursorReleased(bool placeObject);
        public Rect Size { get; }
        public event Action<Structure> OnPlaced;
    }
}
