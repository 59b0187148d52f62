/*
 * Shows a treatment building's beds as one TreatmentBedPanel per physician slot, and redraws them
 * whenever the bound TreatmentSubWork raises OnSituationChanged. Panels are spawned once and kept
 * in a list, then reset and reactivated on each refresh. ShowModuleWithStructure unbinds any
 * previous sub-work before it binds the new one.
 */
using System.Collections.Generic;
using Gameplay.Rebuilding;
using Gameplay.Units.Workers;
using Language;
using TMPro;
using UnityEngine;
using Zenject;

namespace UI.InfoPanels
{
    public class TreatmentPanel : ModulePanelWithStructure
    {
        [SerializeField]
        private TextMeshProUGUI _bedsCount;

        [SerializeField]
        private TextMeshProUGUI _bedsLabel;

        [SerializeField]
        private Transform _bedPanelsParet;

        private TreatmentBedPanel.Pool _treatmentBedPanelsPool;
        private TreatmentSubWork _treatmentSubWork;
        private List<TreatmentBedPanel> _treatmentBedPanels = new List<TreatmentBedPanel>();
        private const string bedsCapacityKey = "Code.infoPanels.label.treatmentBedsCapacity";

        /// <summary>
        /// Recomputed with FindAll on every access, so each use builds a new list of the currently
        /// active panels, in list order.
        /// </summary>
        private List<TreatmentBedPanel> _activePanels => _treatmentBedPanels.FindAll(x => x.gameObject.activeSelf);

        private void Awake()
        {
            _bedsLabel.text = LEManager.Get(bedsCapacityKey, false) + ":";
        }

        public void Init(TreatmentBedPanel.Pool treatmentBedPanelsPool)
        {
            _treatmentBedPanelsPool = treatmentBedPanelsPool;
        }

        public override void OnPanelClose()
        {
            _treatmentSubWork.OnSituationChanged -= RefreshPanel;
            _treatmentSubWork = null;
            ResetBedPanels();
        }

        private void RefreshPanel()
        {
            ResetBedPanels();

            for (int i = 0; i < _treatmentSubWork.MaxPhysicians; i++)
            {
                if (i < _treatmentBedPanels.Count)
                {
                    _treatmentBedPanels[i].gameObject.SetActive(true);
                }
                else
                {
                    var panel = _treatmentBedPanelsPool.Spawn();

                    panel.transform.SetParent(_bedPanelsParet, false);
                    // Each new panel is placed before its siblings, so later list entries appear
                    // earlier in the layout.
                    panel.transform.SetAsFirstSibling();
                    panel.gameObject.SetActive(true);
                    panel.name = string.Format("TreatmentBedPanel{0}", i + 1);
                    panel.SetBuildingSprite(_treatmentSubWork.BuildingIcon);
                    panel.ResetPanel();
                    _treatmentBedPanels.Add(panel);
                }
            }

            // With no physicians, every active panel stays in its reset state.
            if (_treatmentSubWork.CurrentPhysicians == 0) return;
            // Fills from the last active panel backward: occupied beds get patients first, then
            // available beds get staff, and any panels left over stay reset. For example, with 4
            // slots, 1 occupied and 2 available, panel 3 gets the patient, panels 2 and 1 get
            // staff, and panel 0 stays empty.
            int index = _activePanels.Count - 1;

            for (int i = 0; index >= 0 && i < _treatmentSubWork.OcuppiedBeds.Count; index--, i++)
            {
                _activePanels[index].AddPatient(_treatmentSubWork.OcuppiedBeds[i].Patient);
            }

            for (int i = 0; index >= 0 && i < _treatmentSubWork.AvailableBeds.Count; index--, i++)
            {
                _activePanels[index].AddStaff();
            }

            _bedsCount.text = string.Format("{0}/{1}", _treatmentSubWork.OcuppiedBeds.Count, _treatmentSubWork.MaxPhysicians);
        }

        private void ResetBedPanels()
        {
            for (int i = 0; i < _treatmentBedPanels.Count; i++)
            {
                _treatmentBedPanels[i].ResetPanel();
                _treatmentBedPanels[i].gameObject.SetActive(false);
            }
        }

        public override void ShowModuleWithStructure(Structure structure)
        {
            // Closing first drops the subscription to the sub-work shown before, so it no longer
            // refreshes this panel.
            if (_treatmentSubWork != null)
            {
                OnPanelClose();
            }
            _treatmentSubWork = structure.TreatmentSubWork;
            RefreshPanel();
            _treatmentSubWork.OnSituationChanged += RefreshPanel;
        }
    }
}
