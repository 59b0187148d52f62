/*
 * Shows a building's healing speed in its info panel and refreshes it whenever the building's
 * healing sub work reports a speed change.
 */
using Gameplay.Rebuilding;
using Gameplay.Units.Workers;
using TMPro;
using UnityEngine;
using Language;

namespace UI.InfoPanels
{
    public class HealingPanel : ModulePanelWithStructure
    {
        [SerializeField]
        private TextMeshProUGUI _healingLabel;

        [SerializeField]
        private TextMeshProUGUI _healingSpeed;

        private HealingSubWork _healingSubWork;

        private const string bedsCapacityKey = "Code.infoPanels.label.workersHealing";
        private const string hpTranslationKey = "Code.hitpointsText";
        private string _hpText;

        private void Awake()
        {
            _healingLabel.text = bedsCapacityKey.Get() + ":";  
            _hpText = hpTranslationKey.Get();
        }

        public override void ShowModuleWithStructure(Structure building)
        {
            // Switching buildings first drops the old subscription, so only one sub work updates
            // the label.
            if (_healingSubWork != null)
            {
                OnPanelClose();
            }

            _healingSubWork = building.HealingSubWork;
            RefreshPanel();

            _healingSubWork.OnHealingSpeedChanged += RefreshPanel;
        }

        public override void OnPanelClose()
        {
            _healingSubWork.OnHealingSpeedChanged -= RefreshPanel;
            _healingSubWork = null;
        }

        private void RefreshPanel()
        {
            // For a speed of 2.5 the label reads "+2.5 " followed by the translated hitpoints word
            // and "/H", with number formatting left to NumbersContainer.
            _healingSpeed.text = ("+" + NumbersContainer.GetFloatAsString(_healingSubWork.HealingSpeed)) + " " + _hpText + "/H";
        }
    }
}
