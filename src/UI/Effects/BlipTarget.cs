/*
 * Targets for a blip effect; None is first, so it is the enum's zero default.
 */
namespace UI.Effects
{
	public enum BlipTarget
	{
		None,
		CenterOnMarker,
		BuildButton,
		AreaWorkButton,
		PoiViewButton,
		SquadButton,
		RadioButton,
		ResearchButton,
		LawButton,
	}
}
