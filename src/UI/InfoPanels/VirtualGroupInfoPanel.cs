/*
 * Shows a hostile group's member count and unit health. PreparePanel stores the group, writes its
 * current size and subscribes to size changes. ChangeGroupMembersNumber keeps the count text
 * current and drops its own subscription once the group reaches zero. ClosePanel removes that
 * subscription as well.
 */
using Gameplay.Units.Virtual;
using TMPro;
using UI.Panels.WorksPanels;
using UI.Tooltips;
using UnityEngine;
using Zenject;

namespace UI.InfoPanels
{
    public class VirtualGroupInfoPanel : SpecificPanelInfo
    {
        [SerializeField] private TextMeshProUGUI groupSizeText;
        [SerializeField] private InfoPanelUnitsHealth unitsHealth;
        
        private VirtualGroup _virtualGroup;

        public VirtualGroup VirtualGroup => _virtualGroup;

        private const string affiliationTranslationKey = "Code.GroupAffiliation.";
        private const string hordeCountKey = "Code.infoPanels.label.hordeCount";
        private const string hordeTypeKey = "Code.infoPanels.label.groupType.horde";

        private string hordeCountText;
        private string hordeType;
        
        [Inject]
        public void Inject()
        {
            header.SetNextTooltipId("HordePanel_NextBtn");
            header.SetPreviousTooltipId("HordePanel_PrevBtn");
            
            // Placeholder text; PreparePanel replaces it with the actual member count.
            groupSizeText.text = Language.LEManager.Get(hordeCountKey);
            // Cached once so every PreparePanel call reuses the same localized group type.
            hordeType = Language.LEManager.Get(hordeTypeKey);
        }
        
        public override void SetName(string name)
        {
        }

        public override void ClosePanel()
        {
            base.ClosePanel();
            _virtualGroup.CharactersNumberChanged -= ChangeGroupMembersNumber;
        }

        internal void PreparePanel(VirtualGroup virtualGroup)
        {
            _virtualGroup = virtualGroup;
            groupSizeText.text = virtualGroup.ICharacters.Count.ToString();
            _virtualGroup.CharactersNumberChanged += ChangeGroupMembersNumber;

            // The header is filled twice here; the later call with the horde type is the text left
            // showing.
            header.FillName(Language.LEManager.Get(affiliationTranslationKey + "Hostile"), null);
            // Groups have no address, so the footer is hidden instead of filled.
            footer.gameObject.SetActive(false);
            unitsHealth.SetGroup(virtualGroup);
            header.FillName(hordeType, null);
        }

        private void ChangeGroupMembersNumber(int infectedCount)
        {
            groupSizeText.text = infectedCount.ToString();
            // Stops updates once the group is empty. The removal in ClosePanel is then harmless,
            // because removing a handler that is not subscribed does nothing for a C# event.
            if (infectedCount == 0)
                _virtualGroup.CharactersNumberChanged -= ChangeGroupMembersNumber;
        }
    }
}
