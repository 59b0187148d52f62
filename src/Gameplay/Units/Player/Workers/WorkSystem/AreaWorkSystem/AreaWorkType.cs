/*
 * An editor-created asset that describes one kind of area work: its icon, picture, display name
 * and the resource it is tied to.
 */
using Gameplay.GameResources;
using UnityEngine;

namespace Gameplay.Units.Player.Workers.WorkSystem.AreaWorkSystem
{
	[CreateAssetMenu(fileName = "AreaWorkType", menuName = "SELROZO/AreaWork/Type")]
	public class AreaWorkType : ScriptableObject
	{
		public Sprite Icon;
		public Sprite Picture;
		public string Name;
		public ResourceID ResourceID;

	}
}
