/*
 * Cursor that lays out a rectangular grid of placeable objects. Before the first primary press,
 * one object follows the mouse and can be rotated with input buttons. That press fixes the origin,
 * and from then on the drag from the origin to the mouse, taken in the object's rotated frame, is
 * filled with evenly spaced copies. Copies are added or removed each frame to match. A second
 * primary press places them all and returns to the default cursor. A secondary press or
 * deselection releases them without placing. All objects come from the createObject factory and
 * live in createObjects.
 */
using System;
using System.Collections.Generic;
using Cameras;
using MapOperator.Runtime.Utils.Extensions;
using Rewired;
using GameInput;
using GameInput.Interfaces;
using Utilities.Extensions;
using UnityEngine;
using Player = Rewired.Player;

namespace Gameplay.Rebuilding
{
    public class PlaceObjectsInGridCursor : GameCursor, IResettableCursor
    {
        private const int PlayerId = 0;

        /// <summary>
        /// The objects currently shown. Index 0 is the first object until a release clears the
        /// list, and its Size sets the grid spacing.
        /// </summary>
        private readonly List<IPlaceableCursorUser> createObjects;

        private readonly Func<IPlaceableCursorUser> createObject;
        private Vector3 mousePosition;
        private Vector3 origin;
        /// <summary>
        /// Only y is used: the yaw shared by every object and by the grid layout.
        /// </summary>
        private Vector3 objectsRotation;
        private IPlaceableCursorUser firstObject;
        private Rect rect;
        /// <summary>
        /// Set false on the first primary press. After that, the origin stays fixed and mouse
        /// movement only changes the grid extent.
        /// </summary>
        private bool updateOrigin = true;
        private Player _player;

        public PlaceObjectsInGridCursor(Func<IPlaceableCursorUser> createObject)
        {
            createObjects = new List<IPlaceableCursorUser>();
            this.createObject = createObject;

            // The first object is made in the constructor, before the cursor is ever selected.
            CreateFirstObject();
            _player = ReInput.players.GetPlayer(PlayerId);
        }

        public override void OnSelected()
        {
            GameCamera.Active.BlockDragging();

            // Objects released on deselect, as when a pause selects the empty cursor, are made
            // again when the cursor comes back.
            if (createObjects.Count == 0)
            {
                CreateFirstObject();
            }
        }

        private void CreateFirstObject()
        {
            firstObject = createObject();
            createObjects.Add(firstObject);
            objectsRotation = firstObject.GetRotation();
        }

        public override void OnDeselected(ICursor newCursor)
        {
            base.OnDeselected(newCursor);
            GameCamera.Active.UnlockDragging();
            ReleaseObjects(false);
        }

        public override void OnUpdate()
        {
            mousePosition = GameCamera.Active.GetMousePositionInWorldSpace();

            if (updateOrigin)
            {
                origin = mousePosition;
                firstObject.SetPosition(mousePosition);

                HandleRotation();
            }
            else
            {
                HandleObjectsCreating();
            }
        }

        public override void OnDrawGizmo()
        {
            Gizmos.color = Color.green;
            GizmosE.DrawRect(rect);
        }

        private void HandleObjectsCreating()
        {
            List<Vector2> positions = GetObjectsPositions();

            // When no positions result, for example with the mouse still on the origin, one object
            // is kept and UpdateObjectsPositions leaves it where it is.
            int count = positions.Count == 0 ? 1 : positions.Count;

            UpdateObjectsAmount(count);
            UpdateObjectsPositions(positions);
        }

        private List<Vector2> GetObjectsPositions()
        {
            // The origin is rotated about the mouse by the yaw, so the rectangle from it to the
            // mouse lines up with the objects' own axes.
            Vector2 rotateOrigin =
                origin.ToVector2XZ().RotateAroundPivot(mousePosition.ToVector2XZ(), objectsRotation.y);

            // Stored in a field so OnDrawGizmo can draw the last computed area.
            rect = new Rect(rotateOrigin.x, rotateOrigin.y, mousePosition.x - rotateOrigin.x,
                mousePosition.z - rotateOrigin.y);

            Vector2 basis = mousePosition.ToVector2XZ() - rotateOrigin;
            // Reduces the drag direction to plus or minus one on each axis, so the grid grows from
            // the origin toward the mouse. A zero component counts as minus one.
            basis = new Vector2(basis.x > 0 ? 1 : -1, basis.y > 0 ? 1 : -1);
            // Spacing is the object footprint plus one unit of gap. For example, a size of 2 by 3
            // gives steps of 3 by 4.
            Vector2 objSize = createObjects[0].Size.size + new Vector2(1f, 1f);
            // Counts stay fractional, and the loops run while the index is below them. For
            // example, a width of 7 over a step of 3 gives 2.33 and so 3 columns, while a width of
            // 0 gives none.
            float collsX = Mathf.Abs(rect.width) / objSize.x;
            float collsY = Mathf.Abs(rect.height) / objSize.y;

            List<Vector2> positions = new List<Vector2>();

            // The outer index steps along X and the inner one along Z, despite their names.
            for (int y = 0; y < collsX; y++)
            {
                for (int x = 0; x < collsY; x++)
                {
                    float newX = origin.x + (objSize.x) * y * basis.x;
                    float newY = origin.z + (objSize.y) * x * basis.y;
                    // Each point is laid out in the unrotated frame and then turned about the
                    // origin by minus the yaw, putting the grid back in line with the rotated
                    // objects.
                    positions.Add(new Vector2(newX, newY).RotateAroundPivot(origin.ToVector2XZ(),
                        -1 * objectsRotation.y));
                }
            }

            return positions;
        }

        private void UpdateObjectsAmount(int objectsCount)
        {
            // Removes objects from the end, releasing them unplaced, or appends new ones with the
            // shared yaw, until the count matches. New objects get their positions in the
            // UpdateObjectsPositions call that follows.
            while (createObjects.Count != objectsCount)
            {
                if (createObjects.Count >= objectsCount)
                {
                    createObjects[createObjects.Count - 1].OnCursorReleased(false);
                    createObjects.RemoveAt(createObjects.Count - 1);
                }
                else
                {
                    IPlaceableCursorUser newObject = createObject();
                    createObjects.Add(newObject);
                    newObject.SetRotation(objectsRotation.y);
                }
            }
        }

        public override void OnPressedPrimary()
        {
            // The first press only fixes the origin; the second one places every object and leaves
            // the cursor.
            if (!updateOrigin)
            {
                CursorReleased(true);
            }

            updateOrigin = false;
        }

        public override void OnPressedSecondary()
        {
            base.OnPressedSecondary();
            Reset();
        }

        private void HandleRotation()
        {
            // GetButton stays true while a button is held, so rotation repeats on every update
            // until the origin is fixed.
            if (_player.GetButton("RotatePlacableRight"))
            {
                RotateLeft();
            }

            if (_player.GetButton("RotatePlacableLeft"))
            {
                RotateRight();
            }
        }

        private void RotateLeft()
        {
            firstObject.RotateLeft();
            // The shared yaw is read back from the first object so objects created later copy its
            // rotation.
            objectsRotation = firstObject.GetRotation();
        }

        private void RotateRight()
        {
            firstObject.RotateRight();
            objectsRotation = firstObject.GetRotation();
        }

        private void UpdateObjectsPositions(IList<Vector2> position)
        {
            if (position.Count == 0)
            {
                return;
            }

            if (position.Count != createObjects.Count)
            {
                // UpdateObjectsAmount has already run with the same non-zero count, so reaching
                // this throw means the two lists went out of step.
                throw new ArgumentException("Created objects count don't match given positions", position.ToString());
            }

            for (int i = 0; i < createObjects.Count; i++)
            {
                SetObjectPosition(createObjects[i], position[i].ToVector3XZ());
            }
        }

        private void SetObjectPosition(IPlaceableCursorUser placeableCursorUser, Vector3 position)
        {
            placeableCursorUser.SetPosition(position);
        }

        private void CursorReleased(bool placeObjects)
        {
            ReleaseObjects(placeObjects);
            CursorsManager.SelectDefaultCursor();
        }

        /// <summary>
        /// Releases every object, placed or not as asked, then empties the list so that OnSelected
        /// creates a new first object next time.
        /// </summary>
        private void ReleaseObjects(bool placeObjects)
        {
            foreach (IPlaceableCursorUser objectPlacer in createObjects)
            {
                objectPlacer.OnCursorReleased(placeObjects);
            }

            createObjects.Clear();
        }

        /// <summary>
        /// Releases everything without placing and returns to the default cursor.
        /// </summary>
        public void Reset()
        {
            CursorReleased(false);
        }
    }
}
