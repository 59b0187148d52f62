/*
 * Cursor that does nothing, used while input is parked, for example during pause.
 */
namespace GameInput
{
    using Interfaces;
    using UnityEngine;

    public class EmptyCursor : ICursor
    {
        public virtual void OnDrawGizmo()
        {
        }

        public virtual void OnSelected()
        {
        }

        public virtual void OnDeselected(ICursor newCursor)
        {
        }

        public virtual void OnUpdate()
        {
        }

        public virtual void OnPressedPrimary()
        {
        }

        public virtual void OnHoldPrimary(float holdTime)
        {
        }

        public virtual void OnReleasedPrimary(float holdTime)
        {
        }

        public virtual void OnPressedSecondary()
        {
        }

        public virtual void OnHoldSecondary()
        {
        }

        public virtual void OnReleasedSecondary(float holdTime)
        {
        }

        /// <summary>
        /// Returning true makes CursorsManager.Update hold back all input, so none of the button
        /// callbacks above are reached while this cursor is selected.
        /// </summary>
        public virtual bool StopUpdateOverUI()
        {
            return true;
        }
        
        /// <summary>
        /// Always returns null, so callers find no clickable while this cursor is active.
        /// </summary>
        public T GetClickableTypeUnderPoint<T>() where T : class, IClickable
        {
            T clickableObject = null;
            return clickableObject;
        }
    }
}
