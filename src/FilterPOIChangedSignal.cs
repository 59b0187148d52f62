/*
 * Immutable signal carrying a POI archetype and whether its map filter was turned on or off.
 */
using Gameplay.ObjectOnMap.POI;

public readonly struct FilterPOIChangedSignal
{
	public readonly PoiArchetype Archetype;

	public readonly bool ChangeState;

	public FilterPOIChangedSignal(PoiArchetype archetype, bool changeState)
	{
		Archetype = archetype;
		ChangeState = changeState;
	}
}
