/*
 * Shows the panel for a ruined structure. PreparePanel fills the header, footer, storage view and
 * repair tooltip and adds a ruined warning. One button starts repairing; the other returns the
 * structure to the Abandoned state if its state machine has one, otherwise to Empty. The warning
 * uses a fixed key, so ClosePanel removes exactly the warning PreparePanel added. PreparePanel
 * relies on Inject having already set up the header data and the storage pool.
 */
using Cameras;
using Data.Building;
using Gameplay.GameResources;
using Gameplay.Rebuilding;
using Gameplay.Rebuilding.StateMachine;
using UI.ToolTipUIType;
using UI.Tooltips;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Settings;
using UI.InfoPanels;
using Controllers;
using Gameplay.Buildings;

namespace UI.InfoPanels
{
    /// <summary>
    /// Controller of screen on which there is information about selected rebuilding.
    /// </summary>
    public class RuinedStructurePanelInfo : SpecificPanelInfo
    {
        #region UI references

        [SerializeField]
        private StoragePanel storagePanel;

        [SerializeField]
        private Button repairButton;

        [SerializeField]
        private Button cancelButton;

        #endregion

        #region Injected fields

        private ResourceDiscardController _resourceDiscardController;

        #endregion

        /// <summary>
        /// Used both as the translation key and as the warning id in the header.
        /// </summary>
        private const string StructureRuinedTranslationKey = "Code.RuinedPanel.StructureRuined";

        /// <summary>
        /// Translated once in Awake and reused for every structure shown.
        /// </summary>
        private string _structureRuinedText;

        #region Constructor and Unity methods

        [Inject]
        public void Inject(BuildingsDatas buildingsData, ResourcePanel.Pool resourcePanelPool, ResourceDiscardController resourceDiscardController)
        {
            header.SetBuildingsData(buildingsData);
            storagePanel.InitPanel(resourcePanelPool, 18);
            _resourceDiscardController = resourceDiscardController;
        }

        public void Awake()
        {
            _structureRuinedText = Language.LEManager.Get(StructureRuinedTranslationKey);

            cancelButton.onClick.AddListener(OnCancelButtonClicked);
            repairButton.onClick.AddListener(OnRepairButtonClicked);
        }

        public void OnDestroy()
        {
            cancelButton.onClick.RemoveListener(OnCancelButtonClicked);
            repairButton.onClick.RemoveListener(OnRepairButtonClicked);
        }
        #endregion

        public override void SetName(string arg0)
        {
        }

        /// <summary>
        /// Prepares and shows panel.
        /// </summary>
        public override void PreparePanel(Structure structure, Transform transformToCenterCam = null)
        {
            if (structure != null)
            {
                header.ShowModule(structure);
                footer.SetAddress(structure.Address, structure.Position);
            }

            storagePanel.ShowModule(structure.ResourcesContainer, false);

            if (structure is Building building)
            {
                // Metric mode shows height and surface truncated to whole numbers. Otherwise
                // height is divided by 0.9144 (metres per yard) and surface is multiplied by
                // 1.19599 (square yards per square metre), so 10 m becomes 10.94, shown as 10 yd,
                // and 50 m² becomes 59.8, shown as 59 yd².
                if (GameSettings.Instance.Units == MeasurementUnits.Metric)
                {
                    footer.SetFooterData(($"{(int)building.RawBuilding.Data.Height} {"m"}"), 
                        ($"{(int)(float)building.RawBuilding.Data.Surface} {"m²"}"));
                }
                else
                {
                    footer.SetFooterData(($"{(int)(building.RawBuilding.Data.Height / 0.9144f)} {"yd"}"), 
                        ($"{(int)((float)building.RawBuilding.Data.Surface * 1.19599f)} {"yd²"}"));
                }
            }

            // Centring the camera is optional; a null transform leaves the camera where it is.
            if (transformToCenterCam != null)
            {
                GameCamera.Active.CenterOnObjectWithCamZoom(transformToCenterCam, false);
            }

            header.SetConceptSprite(structure.Draft.ConceptSprite);

            if (structure.Draft.ShowNextPreviousButtons)
            {
                header.SetNextTooltipId(structure.Draft.NextBtnTooltipId);
                header.SetPreviousTooltipId(structure.Draft.PrevBtnTooltipId);
            }

            // Stored so the button callbacks act on this structure after the panel is shown.
            Structure = structure;
            MonoBehaviourSingleton<TooltipManager>.Instance.GetTooltipByType<RepairTooltip>()
                .UpdateData(Structure.GetRepairResources());

            header.AddWarning(StructureRuinedTranslationKey, _structureRuinedText);
            // Generated structures get no repair button on this panel.
            repairButton.gameObject.SetActive(!structure.IsGenerated);
        }

        #region Special Methods

        /// <summary>
        /// Closes this panel.
        /// </summary>
        public override void ClosePanel()
        {
            base.ClosePanel();
            header.RemoveWarning(StructureRuinedTranslationKey);
        }

        #endregion

        #region Callbacks

        private void OnCancelButtonClicked()
        {
            // Closing first also removes the ruined warning before the state changes.
            ClosePanel();
            if (Structure.StateMachine.HasState(StructureStateType.Abandoned))
            { 
                Structure.StateMachine.ChangeTo(StructureStateType.Abandoned);
                return;
            }
            Structure.StateMachine.ChangeTo(StructureStateType.Empty);
        }

        private void OnRepairButtonClicked()
        {
            ClosePanel();
            Structure.StartRepairing();
        }
		#endregion
	}
}
