/*
 * Reasons an adaptation is not possible; None is explicitly zero, so Deconstruction is 1 and
 * TooSmall is 2.
 */
namespace UI.ToolTipUIType
{
	public enum AdaptationNotPossibleReason
	{
		None = 0,
		Deconstruction,
		TooSmall
	}
}
