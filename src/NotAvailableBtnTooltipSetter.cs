/*
 * At Start, falls back to a TooltipTriggerUI on the same object when none is assigned, then gives
 * it a fixed tooltip key.
 */
using UI.Tooltips;
using UnityEngine;

public class NotAvailableBtnTooltipSetter : MonoBehaviour
{
    [SerializeField] 
    private TooltipTriggerUI tooltipTriggerUI;
    public TooltipTriggerUI TooltipTriggerUI => tooltipTriggerUI;

    private void Start()
    {
        if (!tooltipTriggerUI)
        {
            tooltipTriggerUI = GetComponent<TooltipTriggerUI>();
        }

        string translationKey = "";
        translationKey = "Not_Avaiable_VS";

        tooltipTriggerUI.SetId(translationKey);
    }
}
