/*
 * Tooltip for choosing the building that becomes the first HQ. Start caches localized texts and
 * shows the selection prompt. Show then picks one of three views: the prompt when no building is
 * given, capacity figures when the building's FirstHqPossibility is CouldBe, or a reason message
 * otherwise. Initialize must supply the FirstHqConfig before a CouldBe building is shown, because
 * its minimum volume feeds the capacity figures.
 */
using Core.Configs;
using GameInput;
using Gameplay.Buildings;
using Language;
using MapEssentials.Extensions;
using TMPro;
using UI.Tooltips;
using UnityEngine;
using UnityEngine.UI;
using LEManager = Language.LEManager;

namespace UI.ToolTipUIType
{
    public class AdaptHqTooltip : TooltipUI
    {
        [SerializeField]
        private TextMeshProUGUI title;
        [SerializeField]
        private Image icon;
        [SerializeField]
        private ModuleDescription storageModule;
        [SerializeField]
        private ModuleDescription livingQuartersModule;
        [SerializeField]
        private TextMeshProUGUI descriptionLabel;
        [SerializeField]
        private TextMeshProUGUI hintLabel;

        /// <summary>
        /// These keys lack the Code. prefix used by the other tooltips and are passed to
        /// LEManager.Get as written.
        /// </summary>
        private const string SelectionDescriptionKey = "AdaptHqTooltip_selection_description";
        private const string SelectionHintKey = "AdaptHqTooltip_selection_hint";
        private const string WrongSelectionKey = "AdaptHqTooltip_wrong_selection";
        private const string WrongEdgeKey = "AdaptHqTooltip_wrong_edge";
        private const string WrongSmallKey = "AdaptHqTooltip_wrong_small";
        private const string WrongBigKey = "AdaptHqTooltip_wrong_big";

        private const string LivingQuartersLabelKey = "Code.adaptOnMap.livingQuartersLabel";
        private const string StorageCapacityLabelKey = "Code.adaptOnMap.storageCapacityLabel";

        private string _selectionDescriptionText;
        private string _wrongSelectionText;
        private string _wrongEdgeText;
        private string _wrongSmallText;
        private string _wrongBigText;
        private string _hintText;

        private FirstHqConfig _firstHqConfig;
        private AdaptConfig _adaptConfig;

        /// <summary>
        /// Texts are cached in Start, so they exist only after Unity has run Start for this enabled
        /// object. Start also resets the view to the selection prompt.
        /// </summary>
        public void Start()
        {
            _selectionDescriptionText = LEManager.Get(SelectionDescriptionKey);
            _wrongSelectionText = LEManager.Get(WrongSelectionKey);
            _wrongEdgeText = LEManager.Get(WrongEdgeKey);
            _wrongSmallText = LEManager.Get(WrongSmallKey);
            _wrongBigText = LEManager.Get(WrongBigKey);
            _hintText = LEManager.Get(SelectionHintKey);

            // Assigned raw here; ShowAdaptHqDescription later overwrites it with the
            // control-resolved version.
            hintLabel.text = _hintText;
            ShowSelectionDescription();
        }

        public void Initialize(FirstHqConfig firstHqConfig, AdaptConfig adaptConfig)
        {
            _firstHqConfig = firstHqConfig;
            _adaptConfig = adaptConfig;
        }

        public void Show(PlaceableObjectDraft draft, Building building, float adaptProgress)
        {
            UIElementID = draft.Id;

            // Always uses the HQ name key regardless of draft.Id, and falls back to an empty
            // string when the lookup returns null.
            title.text = LEManager.Get($"Code.buildings_{"bld_hq"}_name") ?? "";
            icon.sprite = draft.PoiSprite;

            if (building == null)
            {
                ShowSelectionDescription();
            }
            else if (building.FirstHqPossibility == FirstHqPossibility.CouldBe)
            {
                ShowAdaptHqDescription(draft, building, adaptProgress);
            }
            else
            {
                ShowWrongSelection(building);
            }

            Show(UIElementID, EToolTipCursorAnchor.None);
            Tooltips.TooltipManager.Instance.PermanentTooltip = this;
        }

        private void ShowSelectionDescription()
        {
            descriptionLabel.gameObject.SetActive(true);
            livingQuartersModule.gameObject.SetActive(false);
            storageModule.gameObject.SetActive(false);
            hintLabel.gameObject.SetActive(false);

            descriptionLabel.text = _selectionDescriptionText;
        }

        /// <summary>
        /// Capacity uses the larger of the building's volume and the configured minimum, so small
        /// buildings are rated at the minimum. With MinVolume 500, a building of volume 300 is
        /// calculated as 500, and one of 800 as 800. Volume comes from the raw building data, not
        /// from Building.Volume.
        /// </summary>
        private void ShowAdaptHqDescription(PlaceableObjectDraft draft, Building building, float adaptProgress)
        {
            var buildingVolume = building.RawBuilding.Data.GetVolume();
            var minFirstHqAdaptationsVolume = _firstHqConfig.MinVolume;
            var calculationVolume = Mathf.Max(minFirstHqAdaptationsVolume, buildingVolume);

            descriptionLabel.gameObject.SetActive(false);

            livingQuartersModule.gameObject.SetActive(true);
            livingQuartersModule.SetLabel(LEManager.Get(LivingQuartersLabelKey));
            livingQuartersModule.SetCounterText(draft.GetLivingCapacity(calculationVolume, adaptProgress).ToString());

            storageModule.gameObject.SetActive(true);
            storageModule.SetLabel(LEManager.Get(StorageCapacityLabelKey));
            storageModule.SetCounterText(draft.GetCapacity(calculationVolume, adaptProgress).ToString());

            hintLabel.text = ControlsDescriptionReplacer.CheckAndReplaceControlsDescription(_hintText);
            hintLabel.gameObject.SetActive(true);
        }

        /// <summary>
        /// Only OnTheEdge, TooBig and TooSmall set a message; any other value leaves the previous
        /// description text.
        /// </summary>
        private void ShowWrongSelection(Building building)
        {
            descriptionLabel.gameObject.SetActive(true);
            livingQuartersModule.gameObject.SetActive(false);
            storageModule.gameObject.SetActive(false);
            hintLabel.gameObject.SetActive(false);

            if (building.FirstHqPossibility == FirstHqPossibility.OnTheEdge)
            {
                descriptionLabel.text = _wrongEdgeText;
            }
            else if (building.FirstHqPossibility == FirstHqPossibility.TooBig)
            {
                descriptionLabel.text = _wrongBigText;
            }
            else if (building.FirstHqPossibility == FirstHqPossibility.TooSmall)
            {
                descriptionLabel.text = _wrongSmallText;
            }
        }

        /// <summary>
        /// Deactivates the object without calling the base Hide and clears the manager's permanent
        /// tooltip.
        /// </summary>
        public override void Hide(bool canShowLog = true)
        {
            gameObject.SetActive(false);
            TooltipManager.Instance.PermanentTooltip = null;
        }
    }
}
