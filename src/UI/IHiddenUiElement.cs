/*
 * Three parameterless void methods that implementers provide to mark, hide and show a UI element.
 */
namespace UI
{
	public interface IHiddenUiElement
	{
		void MarkToHide();
		void TryToHide();
		void TryToShow();
	}
}
