/*
 * Because LoadingEnabled is fixed to true, Awake disables the "not available" popup button and the
 * in-game save button's tooltip setter, destroying its tooltip trigger, whenever those references
 * are assigned.
 */
using UnityEngine;
using Scripts.UI.Buttons;

public class LoadingHandlerComponent : MonoBehaviour
{
    [SerializeField] private NotAvailableBtnWithPopup notAvailableBtnWithPopup;
    [SerializeField] private NotAvailableBtnTooltipSetter saveButtonInGameplay;

    public static bool LoadingEnabled => true;

    private void Awake()
    {
        if(LoadingEnabled) {
            if (notAvailableBtnWithPopup)
            {
                notAvailableBtnWithPopup.enabled = false;
            }
    
            if (saveButtonInGameplay)
            {
                Destroy(saveButtonInGameplay.TooltipTriggerUI);
                saveButtonInGameplay.enabled = false;
            }
        }
    }
}
