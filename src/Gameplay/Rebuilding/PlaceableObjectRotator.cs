/*
 * Forwards rotate input to a registered target, which is either a placeable object or the
 * single-line cursor. Registering either one clears both first, so only the latest registration
 * stays set.
 */
using Gameplay.Rebuilding.Walls;

namespace Gameplay.Rebuilding
{
    public class PlaceableObjectRotator
    {
        private PlaceableObject _placeableObject;
        private PlaceObjectsInSingleLineCursor _singleLineCursor;

        public void SetPlaceableObject(PlaceableObject placeableObject)
        {
            Clear();
            _placeableObject = placeableObject;
        }

        public void SetSingleLineCursor(PlaceObjectsInSingleLineCursor singleLineCursor)
        {
            Clear();
            _singleLineCursor = singleLineCursor;
        }

        public void Clear()
        {
            _placeableObject = null;
            _singleLineCursor = null;
        }
        
        /// <summary>
        /// Both targets are checked, but the setters leave at most one set. The object is tested
        /// through its implicit bool conversion, while the cursor gets a plain null check.
        /// </summary>
        public void TryToRotateLeft()
        {
            if (_placeableObject)
            {
                _placeableObject.RotateLeft();
            }

            if (_singleLineCursor != null)
            {
                _singleLineCursor.RotateLeft();
            }
        }

        public void TryToRotateRight()
        {
            if (_placeableObject)
            {
                _placeableObject.RotateRight();
            }

            if (_singleLineCursor != null)
            {
                _singleLineCursor.RotateRight();
            }
        }
    }
}
