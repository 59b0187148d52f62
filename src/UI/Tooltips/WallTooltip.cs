/*
 * Wall tooltip that sets a localized title and the construction cost scaled by the number of wall
 * parts, then shows itself through the base TooltipUI with no cursor anchor.
 */
using UnityEngine;
using TMPro;
using Data.Building;
using CustomCanvas.CanvasDescription;
using Language;

namespace UI.Tooltips
{
    class WallTooltip : TooltipUI
    {
        [SerializeField] private TextMeshProUGUI title;
        [SerializeField] private ResourcesGroup _resourcesGroupCost;

        public override void Awake()
        {
            base.Awake();
        }
        
        public void Show(string uiElementId, float wallPartsCount)
        {
            // UIElementID is set first because the title key and the draft lookup both read it.
            UIElementID = uiElementId;
            
            // The localization key is built from the element id; a null lookup result gives an
            // empty title.
            title.text = LEManager.Get($"Code.buildings_{UIElementID}_name") ?? "";
            
            var placeableObjectDraft = BuildingsDatas.Instance.GetPlaceableObjectDraftById(UIElementID);
            _resourcesGroupCost.SetData(TypeResourcesShow.Cost, placeableObjectDraft.ConstructionCosts, wallPartsCount);
            
            Show(UIElementID, EToolTipCursorAnchor.None);
        }
    }
}
