/*
 * Gives the info panel's edit, help and close tooltip triggers their fixed identifiers in Awake,
 * as soon as the component wakes.
 */
using UI.Tooltips;
using UnityEngine;

public class InfoPanelTooltipTriggers : MonoBehaviour
{
    [SerializeField] private TooltipTriggerUI editBtnTooltipTrigger;
    [SerializeField] private TooltipTriggerUI helpBtnTooltipTrigger;
    [SerializeField] private TooltipTriggerUI closeBtnTooltipTrigger;

    private void Awake()
    {
        editBtnTooltipTrigger.SetId("Info_Panel_Edit_Btn");
        helpBtnTooltipTrigger.SetId("Info_Panel_Help_Btn");
        closeBtnTooltipTrigger.SetId("Info_Panel_Close_Btn");
    }
}
