/*
 * Cursor corner to anchor a tooltip at; None is first, so it is the zero default.
 */
namespace UI.Tooltips
{
	public enum EToolTipCursorAnchor
	{
		None,
		Left_Top,
		Left_Bottom,
		Right_Top,
		Right_Bottom
	}
}
