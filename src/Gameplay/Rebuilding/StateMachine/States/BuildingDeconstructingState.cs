/*
 * Handles deconstruction for buildings. Base entry runs first and does the shared setup; this
 * state then gives the building its own copy of the ruins material and drives the building's
 * destruction, material-changer and partial-building helpers. Pausing, resuming and cancelling the
 * work are passed on to the building's destruction component, which also supplies the worker
 * limits. When the work finishes, the building is not destroyed here: the machine moves to Rubble,
 * and Rubble's entry removes the building and destroys it.
 */
using Gameplay.Buildings;
using Gameplay.Units.Player.Workers.WorkSystem;
using Gameplay.Units.Workers.WorkSystem;
using Gameplay.Units.Workers.WorkSystem.Works;
using JutsuGamesConfig.Runtime;
using UI.InfoPanels.WorksPanels;
using UnityEngine;
using Zenject;

namespace Gameplay.Rebuilding.StateMachine.States
{
    public class BuildingDeconstructingState : DeconstructingState
    {
        private readonly Building _building;
        private readonly int _shopExpositionsId = Shader.PropertyToID("_EnableShopExposition");
        private readonly int _enableWindowsId = Shader.PropertyToID("_WindowsEnabled");

        public BuildingDeconstructingState(
            Building building,
            SignalBus signalBus,
            DeconstructWork.Factory deconstructWorkFactory,
            DeconstructWorkController deconstructWorkController,
            Audio.AudioManager audioManager,
            EconomyConfig economyConfig,
            BuildingDestructionConfig buildingDestructionConfig,
            Controllers.InfoPanelController infoPanelController)
            : base(building, signalBus, deconstructWorkFactory, deconstructWorkController, audioManager,
                economyConfig, buildingDestructionConfig, infoPanelController)
        {
            _building = building;
        }

        public override void Enter(StructureStateType previousState = StructureStateType.None)
        {
            // Base entry runs first and creates the work, sets up the icon and subscribes to
            // controllers. The icon set further down replaces the one chosen during base entry.
            base.Enter(previousState);

            // Both shader flags are read before the material is replaced, because the new copy
            // starts from the ruins asset and would otherwise lose this building's shop-exposition
            // and window settings.
            var shopExpositionEnabled =
                _building.MeshRenderer.material.GetInt(_shopExpositionsId);
            var windowsEnabled = _building.MeshRenderer.material.GetInt(_enableWindowsId);

            // A new Material is built from the ruins asset, so the height and flags set next apply
            // to this building only and leave the shared asset unchanged.
            var matCopy = new Material(ColorsMaterialsConfig.Instance.dictionaryColors.ruinsBuildingMaterial);
            matCopy.SetFloat(MapEssentials.Temp.BuildingDestruction.RoofOpacity, 1);
            matCopy.SetFloat(MapEssentials.Temp.BuildingDestruction.RuinsHeight, 1);
            matCopy.SetFloat(MapEssentials.Temp.BuildingDestruction.BuildingHeight, _building.RawBuilding.Height);
            matCopy.SetInt(_shopExpositionsId, shopExpositionEnabled);
            matCopy.SetInt(_enableWindowsId, windowsEnabled);
            _building.MeshRenderer.material = matCopy;

            _building.SetStructureIcon(Configs.GetConfig<BuildingDestructionConfig>().deconstructionIcon);
            _building.BuildingMaterialChanger.SetAdaptationStyle(AdaptationStyle.Vertical);
            _building.BuildingMaterialChanger.SetShowingAdaptationProgress(true);
            _building.PartialBuildingHandler.SetTargetValue(1f);
            _building.BuildingMaterialChanger.SetAdaptationValue(
                1f);
            // Clears the icon's secondary-release action, so a secondary click during
            // deconstruction no longer runs a handler registered earlier.
            _building.StructureIcon.ClickableMonoBehaviour.ClearReleasedSecondaryAction();
        }

        public override void Exit(StructureStateType nextState)
        {
            base.Exit(nextState);
            // The collider is turned off only when deconstruction ends in Rubble; moving to any
            // other state leaves it as it was.
            if (nextState == StructureStateType.Rubble)
            {
                _building.Collider.enabled = false;
            }

            _building.BuildingMaterialChanger.SetShowingAdaptationProgress(false);
        }

        protected override void HandleResumeWork(DisassembleWork disassembleWork)
        {
            // After the base handler shows the icon again and re-sends the worker signal, the
            // destruction component is unpaused and the progress display is switched back on.
            base.HandleResumeWork(disassembleWork);
            _building.BuildingDestruction.UnpauseDeconstruction();
            _building.BuildingMaterialChanger.SetShowingAdaptationProgress(true);
        }

        protected override DeconstructWork CreateDeconstructWork()
        {
            // The worker limit comes from the destruction component, not from
            // Draft.MaxDeconstructionWorkers as in the base version.
            return _deconstructWorkFactory.Create(_building, _building.Draft.DeconstructTimeGTS,
                _building.BuildingDestruction.GetMaxWorkers());
        }

        protected override void HandleDeconstructDeleted(WorkBase work)
        {
            // These steps run before the base handler, because the base may switch back to the
            // previous state when progress is zero. The destruction is paused, and it is also
            // cancelled if no progress was made.
            _building.BuildingMaterialChanger.SetShowingAdaptationProgress(false);
            _building.BuildingDestruction.PauseDeconstruction();
            if (_building.DeconstructWork.Progress <= 0)
            {
                _building.BuildingDestruction.CancelDeconstruction();
            }

            base.HandleDeconstructDeleted(work);
        }

        protected override void HandleDone(WorkBase work)
        {
            // Replaces the base handler entirely: instead of destroying the GameObject here, the
            // building is handed to the Rubble state.
            _building.BuildingDestruction.FinishDeconstruction();
            if (_building.Outline)
                _building.Outline.DisableOutline();
            _audioManager.DeconstructWorkPlayer.OnWorkFinished(_building);
            if (_infoPanelController.CurrentDisplayedPanel != null)
            {
                // Only a demolish panel that is showing this building is closed; panels for other
                // structures stay open.
                if (_infoPanelController.CurrentDisplayedPanel is DemolishWorkPanel demolishWorkPanel)
                {
                    if (demolishWorkPanel.Structure == _building)
                    {
                        _infoPanelController.CloseCurrentPanel(demolishWorkPanel);
                    }
                }
            }

            _building.RestoreNavigation();
            _building.PrintLogWithStructureAction("Deconstruction completed");
            _building.StateMachine.ChangeTo(StructureStateType.Rubble);
        }

        protected override void SetupIcon()
        {
            _building.SetStructureIcon(_building.Draft.PoiSprite);
            base.SetupIcon();
        }

        protected override void SendAssignWorkersSignal()
        {
            int maxWorkers = EconomyConfig.maxAutoAssignWorkers;
            // The request is clamped to 0..maxAutoAssignWorkers. For example, GetMaxWorkers 8 with
            // a cap of 5 asks for 5 workers, and a negative value asks for 0.
            SignalBus.Fire(new
                Units.Player.Workers.WorkSystem.Signals.AssignWorkersSignal(_building.DeconstructWork,
                    Mathf.Clamp(_building.BuildingDestruction.GetMaxWorkers(), 0, maxWorkers)));
        }
    }
}
