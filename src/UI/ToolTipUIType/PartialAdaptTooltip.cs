/*
 * Tooltip shown while a building is being adapted on the map. Show fills the static texts, the
 * title and icon from the draft, and enables the production or research, living and storage
 * sections the draft has, then registers itself as the permanent tooltip. UpdateInfo is called as
 * the partial amount changes and recomputes the counters and the construction cost. Both scale
 * with the building's volume divided by 100. Hide deactivates it and clears the permanent tooltip.
 */
using CustomCanvas;
using Gameplay.Buildings;
using Language;
using TMPro;
using UI.Tooltips;
using UnityEngine;
using UnityEngine.UI;
using CanvasDescription = CustomCanvas.CanvasDescription;

namespace UI.ToolTipUIType
{
    public class PartialAdaptTooltip : TooltipUI
    {
        private const string AdaptTitleKey = "Code.adaptOnMap.titleLabel";
        private const string AdaptDescriptionKey = "Code.adaptOnMap.descriptionLabel";
        private const string AdaptDragKey = "Code.adaptOnMap.dragTipLabel";
        private const string AdaptCancelKey = "Code.adaptOnMap.cancelTipLabel";

        [SerializeField] private TextMeshProUGUI title;
        [SerializeField] private CanvasDescription.ResourcesGroup resourcesGroupCost;
        [SerializeField] private ModuleDescription productionModule;
        [SerializeField] private ModuleDescription storageModule;
        [SerializeField] private ModuleDescription livingQuartersModule;
        [SerializeField] private TextMeshProUGUI descriptionLabel;
        [SerializeField] private TextMeshProUGUI dragLabel;
        [SerializeField] private TextMeshProUGUI cancelLabel;
        [SerializeField] private Image icon;

        public override void Awake()
        {
            base.Awake();
        }

        public void Show(PlaceableObjectDraft draft, Building building)
        {
            descriptionLabel.text = Language.LEManager.Get(AdaptDescriptionKey);
            var dragOriginal = Language.LEManager.Get(AdaptDragKey);
            dragLabel.text = GameInput.ControlsDescriptionReplacer.CheckAndReplaceControlsDescription(dragOriginal);
            var cancelOriginal = Language.LEManager.Get(AdaptCancelKey);
            cancelLabel.text = GameInput.ControlsDescriptionReplacer.CheckAndReplaceControlsDescription(cancelOriginal);
            // Volume is scaled by a hundredth, so a volume of 250 gives a multiplier of 2.5.
            var multiplier = building.Volume * 0.01f;

            // The draft id becomes the element id and also builds the localisation key of the
            // building's name.
            UIElementID = draft.Id;
            title.text =
                Language.LEManager.Get(AdaptTitleKey) + " " +
                Language.LEManager.Get($"Code.buildings_{UIElementID}_name");

            icon.sprite = draft.PoiSprite;

            // Production and research share one section; production wins when a draft has both.
            // The "0" format prints the worker count with no decimals.
            if (draft.HasProductionModule)
            {
                productionModule.gameObject.SetActive(true);
                productionModule.SetLabel(Language.LEManager.Get("Code.adaptOnMap.productionCapacityLabel"));
                productionModule.SetCounterText(
                    ProductionsData.GetMaxWorkers(draft.MaxWorkers, multiplier).ToString($"0"));
            }
            else if (draft.HasResearchModule)
            {
                productionModule.gameObject.SetActive(true);
                productionModule.SetLabel(Language.LEManager.Get("Code.adaptOnMap.researchCapacityLabel"));
                productionModule.SetCounterText(
                    ProductionsData.GetMaxWorkers(draft.MaxWorkers, multiplier).ToString($"0"));
            }
            else
            {
                productionModule.gameObject.SetActive(false);
            }

            // The living and storage sections show only their labels here; their counters are
            // filled by UpdateInfo.
            if (draft.HasLivingQuartersModule)
            {
                livingQuartersModule.gameObject.SetActive(true);
                livingQuartersModule.SetLabel(Language.LEManager.Get("Code.adaptOnMap.livingQuartersLabel"));
            }
            else
            {
                livingQuartersModule.gameObject.SetActive(false);
            }

            if (draft.HasStorageModule)
            {
                storageModule.gameObject.SetActive(true);
                storageModule.SetLabel(Language.LEManager.Get("Code.adaptOnMap.storageCapacityLabel"));
            }
            else
            {
                storageModule.gameObject.SetActive(false);
            }

            Show(UIElementID, EToolTipCursorAnchor.None);
            // Marked permanent after Show so the tooltip manager treats it as the tooltip that
            // stays; Hide clears the mark.
            TooltipManager.Instance.PermanentTooltip = this;
        }

        /// <summary>
        /// Module counters use the full partialValue. A draft with both production and research
        /// writes the same value to the shared section twice.
        /// </summary>
        public void UpdateInfo(PlaceableObjectDraft draft, Building building, float partialValue)
        {
            var multiplier = building.Volume * 0.01f;

            if (draft.HasProductionModule)
            {
                var currentWorkers = ProductionsData.GetMaxWorkers(
                    draft.MaxWorkers,
                    multiplier,
                    partialValue);
                productionModule.SetCounterText(currentWorkers.ToString("0"));
            }

            if (draft.HasLivingQuartersModule)
            {
                var currentLivingCapacity = draft.GetLivingCapacity(building.Volume, partialValue);
                livingQuartersModule.SetCounterText(currentLivingCapacity.ToString());
            }

            if (draft.HasStorageModule)
            {
                var currentCapacity = draft.GetCapacity(building.Volume, partialValue);
                storageModule.SetCounterText(currentCapacity.ToString());
            }

            if (draft.HasResearchModule)
            {
                productionModule.SetCounterText(ProductionsData.GetMaxWorkers(
                        draft.MaxWorkers,
                        multiplier,
                        partialValue)
                    .ToString("0"));
            }

            // For a finished building only the added part is charged: a requested 0.8 with 0.5
            // already built leaves 0.3, and a multiplier of 2.5 then gives a cost factor of 0.75.
            // This runs after the counters, so they still show the full amount.
            if (building.StateMachine.IsCompleted)
            {
                partialValue -= building.PartialBuildingHandler.CurrentPartialValue;
            }

            resourcesGroupCost.SetData(
                CanvasDescription.TypeResourcesShow.Cost,
                draft.ConstructionCosts,
                multiplier * partialValue,
                false);
        }

        /// <summary>
        /// Deactivates the object directly without calling the base Hide, and releases the
        /// permanent tooltip slot.
        /// </summary>
        public override void Hide(bool canShowLog = true)
        {
            gameObject.SetActive(false);
            TooltipManager.Instance.PermanentTooltip = null;
        }
    }
}
