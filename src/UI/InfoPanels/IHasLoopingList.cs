/*
 * Implementers take the current clickable element and return the next or previous one.
 */
namespace UI.InfoPanels
{
	public interface IHasLoopingList
	{
		GameInput.IClickable GetNextElement(GameInput.IClickable currentElement);
		GameInput.IClickable GetPreviousElement(GameInput.IClickable currentElement);
	}
}
