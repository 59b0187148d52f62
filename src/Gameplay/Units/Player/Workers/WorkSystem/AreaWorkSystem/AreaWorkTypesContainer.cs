/*
 * An editor-created asset that holds the available area work types and finds one by resource.
 */
using Gameplay.GameResources;
using UnityEngine;

namespace Gameplay.Units.Player.Workers.WorkSystem.AreaWorkSystem
{
	[CreateAssetMenu(fileName = "AreaWorkTypesContainer", menuName = "SELROZO/AreaWork/TypesContainer")]
	public class AreaWorkTypesContainer : ScriptableObject
	{
		[SerializeField] AreaWorkType[] Types;

		/// <summary>
		/// A linear scan that returns the first type whose ResourceID matches, so with duplicates
		/// the earlier entry wins. It returns null when none match, so callers must handle null.
		/// </summary>
		public AreaWorkType GetType(ResourceID resourceID)
		{
			foreach (var type in Types)
			{
				if(type.ResourceID == resourceID)
				{
					return type;
				}
			}
			return null;
		}
	}
}
