/*
 * Drives the map tooltip shown while placing a construction or picking a building to adapt. Awake
 * caches localized strings once. ShowConstruction, the two Show overloads and ShowNotPossible then
 * switch one shared set of serialized widgets between four states: a construction preview, an
 * adapt-selection prompt, an adapt-with-building view and a not-possible message. The three view
 * methods register this instance as the manager's PermanentTooltip, and Hide clears it. Each
 * method toggles only the widgets it touches, so any widget it skips keeps the state the previous
 * call left.
 */
using GameInput;
using CustomCanvas.CanvasDescription;
using Language;
using TMPro;
using UI.Tooltips;
using UnityEngine;
using UnityEngine.UI;

namespace UI.ToolTipUIType
{
    public class AdaptBuildOnMapTooltip : TooltipUI
    {
        [SerializeField]
        private TextMeshProUGUI title;
        /// <summary>
        /// Cost rows, fed either a construction count or a volume-derived multiplier depending on
        /// which view fills them.
        /// </summary>
        [SerializeField]
        private ResourcesGroup resourcesGroupCost;
        /// <summary>
        /// Shows production capacity or research capacity; the label set on it decides which.
        /// </summary>
        [SerializeField]
        private ModuleDescription productionModule;
        [SerializeField]
        private ModuleDescription storageModule;
        [SerializeField]
        private ModuleDescription livingQuartersModule;
        [SerializeField]
        private TextMeshProUGUI descriptionLabel;
        [SerializeField]
        private TextMeshProUGUI adaptationCostLabel;
        [SerializeField]
        private Image icon;
        [SerializeField]
        private TextMeshProUGUI selectLabel;
        [SerializeField]
        private TextMeshProUGUI dragLabel;        
        [SerializeField]
        private TextMeshProUGUI cancelAdaptLabel;

        /// <summary>
        /// Localization keys resolved once in Awake; the last two are read only by ShowNotPossible.
        /// </summary>
        private const string AdaptTitleKey = "Code.adaptOnMap.titleLabel";
        private const string ConstructTitleKey = "Code.constructOnMap.titleLabel";
        private const string ConstructTipKey = "Code.constructOnMap.tipLabel";
        private const string AdaptDescriptionKey = "Code.adaptOnMap.descriptionLabel";
        private const string AdaptCancelTipKey = "Code.adaptOnMap.cancelTipLabel";
        private const string AdaptSelectTipKey = "Code.adaptOnMap.selectTipLabel";
        private const string AdaptDragTipKey = "Code.adaptOnMap.dragTipLabel";
        private const string AdaptationNotPossibleCauseDeconstructionTipKey = "Code.deconstructionwork_notPossible_tooltip_description";
        private const string AdaptationNotPossibleCauseTooSmallTipKey = "Code.adapt_notPossibleCauseTooSmall_tooltip_description";

        private string _adaptTitleText;
        private string _constructTitleText;
        private string _constructTipText;
        private string _adaptDescriptionText;
        private string _adaptTipText;
        private string _adaptCancelTipText;
        private string _adaptSelectTipText;
        private string _adaptDragTipText;
        private string _adaptationNotPossibleCauseDeconstruction;
        private string _adaptationNotPossibleCauseTooSmall;

        /// <summary>
        /// Resolves every text up front, so the show methods only copy strings. The construct tip
        /// goes through ControlsDescriptionReplacer here, once. The adapt hints are replaced on
        /// every Show(draft) call instead.
        /// </summary>
        public override void Awake()
        {
            base.Awake();

            _adaptTitleText = LEManager.Get(AdaptTitleKey);
            _constructTitleText = LEManager.Get(ConstructTitleKey);
            _constructTipText = LEManager.Get(ConstructTipKey);
            _constructTipText = ControlsDescriptionReplacer.CheckAndReplaceControlsDescription(_constructTipText);
            _adaptDescriptionText = LEManager.Get(AdaptDescriptionKey);
            _adaptCancelTipText = LEManager.Get(AdaptCancelTipKey);
            _adaptSelectTipText = LEManager.Get(AdaptSelectTipKey);
            _adaptDragTipText = LEManager.Get(AdaptDragTipKey);
            _adaptationNotPossibleCauseDeconstruction = LEManager.Get(AdaptationNotPossibleCauseDeconstructionTipKey);
            _adaptationNotPossibleCauseTooSmall = LEManager.Get(AdaptationNotPossibleCauseTooSmallTipKey);
        }

        /// <summary>
        /// Construction preview for constructsNumber copies of the draft, anchored at the cursor's
        /// right-top. Production capacity scales linearly with the count: MaxWorkers 4 and
        /// constructsNumber 3 show "12". The storage and living-quarters rows are always hidden,
        /// and the cost group gets constructsNumber as its multiplier. adaptationCostLabel and
        /// cancelAdaptLabel are not touched, so they keep what an earlier adapt view set.
        /// </summary>
        public void ShowConstruction(PlaceableObjectDraft draft, int constructsNumber = 1)
        {
            descriptionLabel.gameObject.SetActive(true);

            UIElementID = draft.Id;
            icon.sprite = draft.PoiSprite;
            // Joins the cached action word with the building name, looked up under the key
            // Code.buildings_<id>_name.
            title.text = _constructTitleText + " " + LEManager.Get("Code.buildings_" + UIElementID + "_name");

            if (draft.HasProductionModule)
            {
                productionModule.gameObject.SetActive(true);
                productionModule.SetLabel(LEManager.Get("Code.adaptOnMap.productionCapacityLabel"));
                productionModule.SetCounterText((draft.MaxWorkers * constructsNumber).ToString("0"));
            }
            else
            {
                productionModule.gameObject.SetActive(false);
            }

            storageModule.gameObject.SetActive(false);
            livingQuartersModule.gameObject.SetActive(false);

            descriptionLabel.text = _constructTipText;
            resourcesGroupCost.SetData(TypeResourcesShow.Cost, draft.ConstructionCosts, constructsNumber, true);
            Show(UIElementID, EToolTipCursorAnchor.Right_Top);
            // Registering as permanent tooltip is what Hide later undoes.
            Tooltips.TooltipManager.Instance.PermanentTooltip = this;

            selectLabel.gameObject.SetActive(false);
            dragLabel.gameObject.SetActive(false);
        }

        /// <summary>
        /// Adapt-selection view with no building chosen. All capacity rows and the adaptation cost
        /// are hidden, and the cost group is reset to its default. The cancel hint is always shown.
        /// </summary>
        public void Show(PlaceableObjectDraft draft)
        {
            descriptionLabel.gameObject.SetActive(true);

            UIElementID = draft.Id;
            icon.sprite = draft.PoiSprite;
            title.text = _adaptTitleText + " " + LEManager.Get("Code.buildings_" + UIElementID + "_name");
            descriptionLabel.text = _adaptDescriptionText;

            productionModule.gameObject.SetActive(false);
            storageModule.gameObject.SetActive(false);
            livingQuartersModule.gameObject.SetActive(false);
            adaptationCostLabel.gameObject.SetActive(false);

            resourcesGroupCost.ReturnToDefault();
            Show(UIElementID, EToolTipCursorAnchor.None);
            Tooltips.TooltipManager.Instance.PermanentTooltip = this;

            // These are switched on here and then overwritten below from isDecoration, so their
            // final state depends only on the draft type: visible for Decoration or AdoptBuilding,
            // hidden otherwise.
            selectLabel.gameObject.SetActive(true);
            dragLabel.gameObject.SetActive(true);
            cancelAdaptLabel.gameObject.SetActive(true);

            // Control placeholders are resolved on every call rather than cached.
            cancelAdaptLabel.text = ControlsDescriptionReplacer.CheckAndReplaceControlsDescription(_adaptCancelTipText);
            selectLabel.text = ControlsDescriptionReplacer.CheckAndReplaceControlsDescription(_adaptSelectTipText);
            dragLabel.text = ControlsDescriptionReplacer.CheckAndReplaceControlsDescription(_adaptDragTipText);

            var isDecoration = draft.PlaceableObjectType == PlaceableObjectType.Decoration ||
                               draft.PlaceableObjectType == PlaceableObjectType.AdoptBuilding;
            
            selectLabel.gameObject.SetActive(isDecoration);
            dragLabel.gameObject.SetActive(isDecoration);
        }

        /// <summary>
        /// Adapt view for a concrete building. adaptProgress is fixed at 1, so every figure is for
        /// a full adaptation. Volume is scaled by 0.01: a volume of 2500 gives 25, which is passed
        /// to GetMaxWorkers and used as the cost multiplier, while GetLivingCapacity and
        /// GetCapacity receive the raw volume. The drag hint shows only when couldBeFullyAdapt is
        /// false. descriptionLabel, selectLabel and cancelAdaptLabel stay as the previous call set
        /// them.
        /// </summary>
        public void Show(PlaceableObjectDraft draft, Gameplay.Buildings.Building building, bool couldBeFullyAdapt)
        {
            UIElementID = draft.Id;
            title.text = _adaptTitleText + " " + LEManager.Get("Code.buildings_" + UIElementID + "_name");
            icon.sprite = draft.PoiSprite;
            adaptationCostLabel.gameObject.SetActive(true);
            adaptationCostLabel.text = _adaptTipText;
            dragLabel.gameObject.SetActive(!couldBeFullyAdapt);

            var adaptProgress = 1.0f;

            // Production takes precedence: a draft with both production and research modules shows
            // only production capacity, in the same widget.
            if (draft.HasProductionModule)
            {
                productionModule.gameObject.SetActive(true);
                productionModule.SetLabel(LEManager.Get("Code.adaptOnMap.productionCapacityLabel"));
                productionModule.SetCounterText(ProductionsData.GetMaxWorkers(draft.MaxWorkers, building.Volume * 0.01f * adaptProgress).ToString("0"));
            }
            else if (draft.HasResearchModule)
            {
                productionModule.gameObject.SetActive(true);
                productionModule.SetLabel(LEManager.Get("Code.adaptOnMap.researchCapacityLabel"));
                productionModule.SetCounterText(ProductionsData.GetMaxWorkers(draft.MaxWorkers, building.Volume * 0.01f * adaptProgress).ToString("0"));
            }
            else
            {
                productionModule.gameObject.SetActive(false);
            }

            // Living quarters and storage are checked independently, so both rows can be visible
            // together.
            if (draft.HasLivingQuartersModule)
            {
                livingQuartersModule.gameObject.SetActive(true);
                livingQuartersModule.SetLabel(LEManager.Get("Code.adaptOnMap.livingQuartersLabel"));
                livingQuartersModule.SetCounterText(draft.GetLivingCapacity(building.Volume, adaptProgress).ToString());
            }
            else
            {
                livingQuartersModule.gameObject.SetActive(false);
            }

            if (draft.HasStorageModule)
            {
                storageModule.gameObject.SetActive(true);
                storageModule.SetLabel(LEManager.Get("Code.adaptOnMap.storageCapacityLabel"));
                storageModule.SetCounterText(draft.GetCapacity(building.Volume, adaptProgress).ToString());
            }
            else
            {
                storageModule.gameObject.SetActive(false);
            }

            resourcesGroupCost.SetData(TypeResourcesShow.Cost, draft.ConstructionCosts, building.Volume * 0.01f * adaptProgress, true);
            Show(UIElementID, EToolTipCursorAnchor.None);
            Tooltips.TooltipManager.Instance.PermanentTooltip = this;
        }

        /// <summary>
        /// Replaces only the description text and leaves the rest of the tooltip as last shown,
        /// including the PermanentTooltip registration. Any reason other than Deconstruction or
        /// TooSmall leaves the previous text in place.
        /// </summary>
        public void ShowNotPossible(AdaptationNotPossibleReason adaptationNotPossibleReason)
        {
            descriptionLabel.gameObject.SetActive(true);

            switch (adaptationNotPossibleReason)
            {
                case AdaptationNotPossibleReason.Deconstruction:
                    descriptionLabel.text = _adaptationNotPossibleCauseDeconstruction;
                    break;

                case AdaptationNotPossibleReason.TooSmall:
                    descriptionLabel.text = _adaptationNotPossibleCauseTooSmall;
                    break;
            }
        }

        /// <summary>
        /// Deactivates the object directly, without the base Hide, and drops the permanent-tooltip
        /// registration made by the show methods.
        /// </summary>
        public override void Hide(bool canShowLog = true)
        {
            gameObject.SetActive(false);
            Tooltips.TooltipManager.Instance.PermanentTooltip = null;
        }
    }
}
