/*
 * Pairs a stance id, fixed at construction, with an active flag that only SetState changes.
 */
using System;

namespace Gameplay.Units
{
	[Serializable]
	public class GroupStance
	{
		public GroupStanceId Id { get; private set; }

		public bool IsActive { get; private set; }

		public GroupStance(GroupStanceId id)
		{
			Id = id;
		}

		public void SetState(bool isActive)
		{
			IsActive = isActive;
		}
	}
}
