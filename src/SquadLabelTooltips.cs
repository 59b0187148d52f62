/*
 * Builds localized tooltip text for a squad label's weapon and movement status. Each builder loads
 * a localized template and replaces "{x}" with a localized name followed by a newline, then passes
 * the result to the trigger through SetId. InitTooltips initializes every trigger in the
 * serialized list.
 */
using System.Collections.Generic;
using Gameplay.Units.Equipment;
using Gameplay.Units.Player;
using UI.Tooltips;
using UnityEngine;

public class SquadLabelTooltips : MonoBehaviour
{
    private const string WeaponUiElementID = "Simple_Tooltip_Desc_SquadLabel_weapon";

    private const string StatusUiElementID = "Simple_Tooltip_Desc_SquadLabel_movement_status";

    [SerializeField]
    private TooltipTriggerUI statusTooltip;

    [SerializeField]
    private TooltipTriggerUI weaponTooltip;

    [SerializeField]
    private List<TooltipTriggerUI> tooltips;

    public void InitTooltips()
    {
       foreach (var tooltip in tooltips)
       {
           tooltip.Init();
       }
    }

    public void OnWeaponChanged(Weapon weapon)
    {
        var baseWeaponString = Language.LEManager.Get(WeaponUiElementID);
        // The weapon's ResourceType name is used directly as its localization key.
        var weaponName = Language.LEManager.Get(weapon.ResourceType.ToString());
        var weaponLeString = baseWeaponString.Replace("{x}", weaponName + "\n");
        weaponTooltip.SetId(weaponLeString);
    }

    public void OnStatusChange(PlayerGroupStatus playerGroupStatus)
    {
        // While the status is None, the status tooltip keeps its last text.
        if (playerGroupStatus == PlayerGroupStatus.None)
            return;

        var baseWeaponString = Language.LEManager.Get(StatusUiElementID);
        // A status of Moving, for example, looks up the key "status_moving".
        var statusName = Language.LEManager.Get("status_" + playerGroupStatus.ToString().ToLower());
        var statusLeString = baseWeaponString.Replace("{x}", statusName + "\n");
        statusTooltip.SetId(statusLeString);
    }
}
