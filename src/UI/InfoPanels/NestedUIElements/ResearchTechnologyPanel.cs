/*
 * Shows the current research of a structure and its progress. ShowModuleWithStructure takes the
 * structure's ResearchWork, subscribes to its progress, completion and change events and draws the
 * current state. OnPanelClose hides the tooltip and drops those handlers, so it must follow a show
 * call, since it reads _researchWork without a null check.
 */
using Gameplay.Research;
using Gameplay.Rebuilding;
using Language;
using TMPro;
using UnityEngine;

namespace UI.InfoPanels.NestedUIElements
{
    public class ResearchTechnologyPanel : ModulePanelWithStructure
    {
        [SerializeField]
        private ResearchCycle productionCycle;

        [SerializeField]
        private TextMeshProUGUI panelLabel;
        private const string panelLabelKey = "Code.ETypeResorcesShow.CurrentResearch";
        
        public void Awake()
        {
            // Read once at Awake, so the label does not follow a later language change.
            panelLabel.text = LEManager.Get(panelLabelKey) + ":";
        }

        private ResearchWork _researchWork;

        public override void OnPanelClose()
        {
            productionCycle.HideTooltip();
            _researchWork.OnProgressUpdated -= UpdateProgress;
            _researchWork.OnResearchCompleted -= ResearchCompleted;
            _researchWork.OnResearchChanged -= UpdateResearch;
        }

        private void UpdateProgress(float progress)
        {
            productionCycle.ChangeProgress(progress);
        }

        private void UpdateResearch()
        {
            productionCycle.SetResearch(_researchWork);
            UpdateProgress(_researchWork.Progress);
        }
        
        private void ResearchCompleted()
        {
            productionCycle.SetResearch(_researchWork);
            // After completion the bar is reset to 0 rather than reading Progress.
            UpdateProgress(0);
        }

        public override void ShowModuleWithStructure(Structure structure)
        {
            _researchWork = structure.ResearchWork;
            _researchWork.OnProgressUpdated += UpdateProgress;
            _researchWork.OnResearchCompleted += ResearchCompleted;
            _researchWork.OnResearchChanged += UpdateResearch;
            UpdateResearch();
        }
        
    }
}
