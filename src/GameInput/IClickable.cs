/*
 * Contract for objects a cursor can click, giving a priority, handlers for primary and secondary
 * release, and an info panel.
 */
using GameInput.Interfaces;

namespace GameInput
{
    public interface IClickable
    {
        int ClickPriority
        {
            get;
        }

        /// <summary>
        /// Both release handlers are generic over the cursor type, so a struct cursor is passed
        /// without boxing.
        /// </summary>
        void OnReleasedPrimary<T>(T cursor) where T : ICursor;
        void OnReleasedSecondary<T>(T cursor) where T : ICursor;
        void ShowInfoPanel();
    }
}
