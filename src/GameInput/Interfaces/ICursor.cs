/*
 * Contract for a cursor mode that is selected, updated each frame, and told of primary and
 * secondary presses, holds and releases. OnDeselected receives the cursor that replaces it.
 */
namespace GameInput.Interfaces
{
    public interface ICursor
    {
        void OnDrawGizmo();
        void OnSelected();
        void OnDeselected(ICursor newCursor);
        void OnUpdate();

        void OnPressedPrimary();
        void OnHoldPrimary(float holdTime);
        void OnReleasedPrimary(float holdTime);
        void OnPressedSecondary();
        void OnHoldSecondary();
        void OnReleasedSecondary(float holdTime);
        bool StopUpdateOverUI();
        /// <summary>
        /// Finds the clickable of type T under the pointer; T must be a reference type implementing
        /// IClickable.
        /// </summary>
        T GetClickableTypeUnderPoint<T>() where T : class, IClickable;
    }
}
