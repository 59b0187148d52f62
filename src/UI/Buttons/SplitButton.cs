/*
 * Switches a split button between a usable look and a blocked look. SetState sets the button's
 * interactability, the tooltip text id and the icon's material and tint together, so one call
 * keeps all four in step.
 */
using UI.Tooltips;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Buttons
{
    public class SplitButton : MonoBehaviour
    {
        [SerializeField] private Button button;
        [SerializeField] private Image splitIcon;
        [SerializeField] private Material activeMaterial;
        [SerializeField] private Color inactiveColor;
        [SerializeField] private TooltipTriggerUI tooltipTriggerUI;
        [SerializeField] private string splitTextId;
        [SerializeField] private string maxSquadReachedText;

        public Button Button => button;
        
        public void SetState(bool isActive)
        {
            button.interactable = isActive;
            tooltipTriggerUI.SetId(isActive ? splitTextId : maxSquadReachedText);
            // A null material makes the Image fall back to Unity's default UI material, so only
            // the active state uses the special material.
            splitIcon.material = isActive ? activeMaterial : null;
            splitIcon.color = isActive ? Color.white : inactiveColor;
        }
    }
}
