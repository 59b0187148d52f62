/*
 * Exposes the serialized SoldierPanel reference to other code.
 */
using UnityEngine;

namespace UI.InfoPanels.SquadPanelScripts
{
	public class SquadMemberFace : MonoBehaviour
	{
		[SerializeField] private SoldierPanel soldierPanel;

		public SoldierPanel SoldierPanel => soldierPanel;
	}
}
