/*
 * Kinds of distance pointer; None is the first member, so it is the enum's zero default.
 */
namespace UI.DistancePointer
{
	public enum DistancePointerType
	{
		None,
		MissionMarker,
	}
}
