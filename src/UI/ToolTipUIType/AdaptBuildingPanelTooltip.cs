/*
 * Fills the build panel's hover tooltip for a building id: name, description, concept image,
 * construction cost, worker capacity and, when it applies, the research that unlocks it. The
 * overridden Show reads UIElementID, which must already be set, and looks up the draft in
 * BuildingsDatas. It then branches on whether the draft is an AdoptBuilding. Adapt buildings are
 * priced per volume, in cubic meters or cubic yards according to the GameSettings units. The
 * research line needs a ResearchController supplied through AddResearchController before Show
 * reaches that branch.
 */
using CustomCanvas.CanvasDescription;
using Data.Building;
using Data.Resorces;
using Gameplay.Research;
using Language;
using Settings;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UI.Tooltips;
using UnityEngine;
using UnityEngine.UI;

namespace UI.ToolTipUIType
{
    public class AdaptBuildingPanelTooltip : TooltipUI
    {
        [SerializeField]
        private TextMeshProUGUI title;
        [SerializeField]
        private TextMeshProUGUI desc;
        [SerializeField]
        private ResourcesGroup _resourcesGroupCost;
        [SerializeField]
        private Image constructionToAdaptImage;
        [SerializeField]
        private TextMeshProUGUI costTextLabel;
        [SerializeField]
        private GameObject workersParent;
        [SerializeField]
        private TextMeshProUGUI workersCountLabel;
        [SerializeField]
        private TextMeshProUGUI researchRequiredLabel;

        /// <summary>
        /// Cubic yards per cubic meter. Dividing a per-m3 amount by it gives the per-yd3 amount: 10
        /// per m3 becomes about 7.65 per yd3.
        /// </summary>
        private const float m3ToYd3Ratio = 1.3079f;
        private const string buildingLockedTranslationKey = "Code.building_locked_warning";
        private const string buildingLockedScavengeTranslationKey = "Code.building_locked_warning_scavenge";
        private const string mastUnlockTranslationKey = "Code.building_locked_warning_mast";
        private const string orTranslationKey = "Code.Production.Tooltip.Or";

        private string _buildingLockedText;
        private string _buildingLockedScavengeText;
        private string _mastLockedText;
        private string _orText;

        /// <summary>
        /// Set only through AddResearchController; Show dereferences it whenever the research-label
        /// branch runs.
        /// </summary>
        private ResearchController _researchController;

        public override void Awake()
        {
            base.Awake();

            _buildingLockedText = LEManager.Get(buildingLockedTranslationKey);
            _buildingLockedScavengeText = LEManager.Get(buildingLockedScavengeTranslationKey);
            _mastLockedText = LEManager.Get(mastUnlockTranslationKey);
            _orText = LEManager.Get(orTranslationKey);
        }

        public void AddResearchController(ResearchController researchController)
        {
            _researchController = researchController;
        }

        protected override void Show(EToolTipCursorAnchor tooltipAnchor)
        {
            title.text = LEManager.Get("Code.buildings_" + UIElementID + "_name");
            desc.text = LEManager.Get("Code.buildings_" + UIElementID + "_description");

            var _placeableObjectDraft = BuildingsDatas.Instance.GetPlaceableObjectDraftById(UIElementID);
            // Holds the value IsContentUnlocked returns; the research block further down runs when
            // that value is false.
            var isLocked = SaveHandler.SaveData.ContentStateController.IsContentUnlocked(UIElementID);

            if (_placeableObjectDraft.PlaceableObjectType == PlaceableObjectType.AdoptBuilding)
            {
                if (GameSettings.Instance.Units == MeasurementUnits.Metric)
                {
                    _resourcesGroupCost.SetData(TypeResourcesShow.CostPerCubeMeter, _placeableObjectDraft.ConstructionCosts, 1);
                }
                else
                {
                    // Builds a separate dictionary of converted amounts instead of writing into
                    // the draft's cost collection.
                    var resourcesPerCubeYard = new Dictionary<ResourceData, float>();
                    
                    foreach (var res in _placeableObjectDraft.ConstructionCosts)
                    {
                        resourcesPerCubeYard.Add(res.Key, res.Value / m3ToYd3Ratio);
                    }

                    _resourcesGroupCost.SetData(TypeResourcesShow.CostPerCubeYard, resourcesPerCubeYard, 1);
                }
                
                // Substitutes "100" for the {0} placeholder in the cost label's text.
                ReplaceMetersValue(100);
            }
            else
            {
                _resourcesGroupCost.SetData(TypeResourcesShow.Cost, _placeableObjectDraft.ConstructionCosts, 1);
            }

            // Worker capacity is shown only when the draft's production data reports a non-null
            // profit. Adapt buildings show it per 100 volume units, converted for imperial:
            // MaxWorkers 10 becomes about 7.65 / 100 yd3. Other buildings show MaxWorkers with no
            // decimals.
            if (_placeableObjectDraft.ProductionsData.GetProfit() != null)
            {
                workersParent.SetActive(true);

                if(_placeableObjectDraft.PlaceableObjectType == PlaceableObjectType.AdoptBuilding)
                {
                    if (GameSettings.Instance.Units == MeasurementUnits.Metric)
                    {
                        workersCountLabel.text = NumbersContainer.GetFloatAsString(_placeableObjectDraft.MaxWorkers);
                        workersCountLabel.text += " / 100 m3";
                    }
                    else
                    {
                        workersCountLabel.text = NumbersContainer.GetFloatAsString(_placeableObjectDraft.MaxWorkers / m3ToYd3Ratio);
                        workersCountLabel.text += " / 100 yd3";
                    }
                }
                else
                {
                    workersCountLabel.text = _placeableObjectDraft.MaxWorkers.ToString("0");
                }
            }
            else
            {
                workersParent.SetActive(false);
            }
            
            SetSprite(_placeableObjectDraft.ConceptSprite);

            if (!isLocked)
            {
                researchRequiredLabel.gameObject.SetActive(true);

                // Several unlocking researches are joined with the localized "or" word: ids A and
                // B give "<locked text>: A <or> B". With none, the label shows the mast text for
                // bld_mast, is hidden for bld_hq, and shows the scavenge text for any other id.
                var researchIdsToUnlock = _researchController.GetResearchUnlockingContent(UIElementID);
                if (researchIdsToUnlock.Count > 0)
                {
                    var researchNamesBuilder = new StringBuilder();
                    for (var i = 0; i < researchIdsToUnlock.Count; i++)
                    {
                        var researchData = _researchController.GetResearch(researchIdsToUnlock[i]).GetResearchData();
                        if (i > 0)
                        {
                            researchNamesBuilder.Append($" {_orText} ");
                        }

                        researchNamesBuilder.Append(researchData.GetName());
                    }

                    researchRequiredLabel.text = $"{_buildingLockedText}: {researchNamesBuilder}";
                }
                else
                {
                    if (UIElementID == "bld_mast")
                    {
                        // The ?? "" keeps the label text empty rather than null when the lookup
                        // returned null.
                        researchRequiredLabel.text = _mastLockedText ?? "";
                    }
                    else if (UIElementID == "bld_hq")
                    {
                        researchRequiredLabel.gameObject.SetActive(false);
                    }
                    else
                    {
                        researchRequiredLabel.text = _buildingLockedScavengeText ?? "";
                    }
                }
            }
            else
            {
                researchRequiredLabel.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Handler for an asynchronous sprite load. It applies the result only when the operation
        /// succeeded; any other status leaves the current image.
        /// </summary>
        private void OnBuildingConceptImageLoaded(UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle<Sprite> obj)
        {
            if (obj.Status == UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationStatus.Succeeded)
            {
                SetSprite(obj.Result);
            }
        }

        public void SetSprite(Sprite sprite)
        {
            constructionToAdaptImage.sprite = sprite;
        }

        /// <summary>
        /// Works on the label's current text. Once {0} has been replaced, the placeholder is gone,
        /// so later calls on the same label change nothing. float.ToString formats with the current
        /// culture.
        /// </summary>
        private void ReplaceMetersValue(float surfaceValueToCalculations)
        {
            var toReplace = "{0}";
            var value = surfaceValueToCalculations.ToString();
            costTextLabel.text = costTextLabel.text.Replace(toReplace, value);
        }
    }
}
