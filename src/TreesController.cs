/*
 * Adds nothing to GatherableObjectContainer; it exists as a separate concrete container type.
 */
using Gameplay.ObjectOnMap;
using MapEssentials.Temp;
using UnityEngine;

public class TreesController : GatherableObjectContainer
{
	
}
