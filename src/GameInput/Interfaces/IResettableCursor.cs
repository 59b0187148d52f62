/*
 * Lets a cursor be returned to its starting state through Reset.
 */
namespace GameInput.Interfaces
{
    public interface IResettableCursor
    {
        void Reset();
    }
}
