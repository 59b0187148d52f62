/*
 * Concrete gatherable container with no members of its own; all its behaviour comes from the base
 * class.
 */
using Gameplay.ObjectOnMap;
using MapEssentials.Temp;
using MapOperator.Runtime.MapObjects;
using MapOperator.Runtime.Utils.Extensions;
using UnityEngine;
using Zenject;

public class StreetLightsController : GatherableObjectContainer
{
	
}
