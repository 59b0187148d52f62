/*
 * Contract for objects that can be shown, hidden or queried for visibility.
 */
namespace Core
{
    public interface IVisible
    {
        bool IsVisible();
        void Show();
        void Hide(bool shouldHideImmediately = false);
    }
}
