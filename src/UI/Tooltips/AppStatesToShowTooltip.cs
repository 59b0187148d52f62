/*
 * App states in which a tooltip is shown; Global is first, so it is the zero default.
 */
namespace UI.Tooltips
{
	public enum AppStatesToShowTooltip
	{
		Global,
		Menu,
		Game,
	}
}
