/*
 * Tells the linked GroupMovement to repath each time the pathfinding graphs finish an update, so
 * its route follows the changed graph.
 */
using Pathfinding;
using UnityEngine;

namespace Gameplay.Units.Movements
{
	public class GroupRepathModifier : GraphModifier
	{
		[SerializeField] private GroupMovement _groupMovement;
		public override void OnGraphsPostUpdate()
		{
			_groupMovement.Repath();
		}
	}
}
