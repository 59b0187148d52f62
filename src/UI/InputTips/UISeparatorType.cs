/*
 * Two separator kinds for input tips: Plus, which is zero and the default, and VerticalBar.
 */
namespace UI.InputTips
{
	public enum UISeparatorType
	{
		Plus,
		VerticalBar,
	}
}
