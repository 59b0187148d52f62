/*
 * Empty subclass that makes the abstract gatherable container instantiable under this type.
 */
using Gameplay.ObjectOnMap;
using MapEssentials.Temp;

public class WreckedVehiclesController : GatherableObjectContainer
{

}
