/*
 * Info panel for a swarm that shows its size rounded to hundreds and keeps the value current
 * through the swarm's OnSizeChange event until ClosePanel unsubscribes.
 */
using System;
using Gameplay.Rebuilding;
using Gameplay.Units.Swarms;
using TMPro;
using UnityEngine;
using Zenject;

namespace UI.InfoPanels
{
    public class SwarmInfoPanel : SpecificPanelInfo
    {
        private const string LessThanHundred = "< 100";

        [SerializeField] private TextMeshProUGUI groupSizeText;
        [SerializeField] private TextMeshProUGUI groupSizeLabel;

        private const string swarmTextKey = "Code.GroupAffiliation.Swarm";
        private const string hordeCountKey = "Code.infoPanels.label.hordeCount";
        private string hordeCountText;

        private Swarm _swarm;

        public Swarm Swarm => _swarm;

        [Inject]
        public void Inject()
        {
            // Runs on Zenject injection, setting fixed tooltip ids and the initial '< 100' text
            // before any swarm is shown.
            header.SetNextTooltipId("HordePanel_NextBtn");
            header.SetPreviousTooltipId("HordePanel_PrevBtn");

            this.groupSizeLabel.text = Language.LEManager.Get(hordeCountKey);
            this.groupSizeText.text = LessThanHundred;
        }

        public override void SetName(string arg0)
        {
        }

        internal void PreparePanel(Swarm swarm)
        {
            this._swarm = swarm;

            // Each call adds a handler; ClosePanel removes it for the swarm held at that time.
            this._swarm.OnSizeChange += this.OnSizeChange;

            this.groupSizeText.text = this.GetClampedSwarmNumber(this._swarm.GetSize()) ?? "";

            header.FillName(Language.LEManager.Get(swarmTextKey), null);

            footer.gameObject.SetActive(false);
        }

        private void OnSizeChange(int size)
        {
            // Reads GetSize again instead of using the size passed by the event.
            this.groupSizeText.text = this.GetClampedSwarmNumber(this._swarm.GetSize()) ?? "";
        }

        private string GetClampedSwarmNumber(int number)
        {
            // Below 100 returns '< 100'; otherwise rounds to the nearest hundred, with
            // Math.Round's default rounding midpoints to even: 1249 and 1250 give '~ 1200', 1350
            // gives '~ 1400'.
            if (number < 100)
            {
                return LessThanHundred;
            }

            return $"~ {Math.Round(number / 100d, 0) * 100}";
        }

        public override void ClosePanel()
        {
            if (this._swarm != null)
            {
                this._swarm.OnSizeChange -= this.OnSizeChange;
            }

            base.ClosePanel();
        }
    }
}
