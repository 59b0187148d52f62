/*
 * Toggles the info panel for one structure according to its current state-machine state. A fixed
 * table maps each state type to a panel type. If the matching panel is already shown for this
 * structure, it is closed and the icon's selection ring is hidden. Otherwise the panel is opened,
 * the ring is shown and the panel is set to loop over the active placeable objects.
 */
using System.Collections.Generic;
using Controllers;
using Gameplay.ObjectOnMap;
using Gameplay.Rebuilding.StateMachine;
using UI.InfoPanels;
using UnityEngine;
using StructureStateType = Gameplay.Rebuilding.StateMachine.StructureStateType;

namespace Gameplay.Rebuilding
{
    public class StructureInfoPanelSelector
    {
        /// <summary>
        /// Several states share a panel: Abandoned, Completed and Placing all open the structure
        /// panel, while Demolishing and Deconstructing both open demolishWork. A state missing from
        /// this table only logs a warning.
        /// </summary>
        private Dictionary<StructureStateType, InfoPanelType> _stateToPanelTypes = new Dictionary<StructureStateType, InfoPanelType>()
        {
            [StructureStateType.Abandoned] = InfoPanelType.structure,
            [StructureStateType.Constructing] = InfoPanelType.building_in_progress,
            [StructureStateType.Completed] = InfoPanelType.structure,
            [StructureStateType.Repairing] = InfoPanelType.structure_in_repair,
            [StructureStateType.Ruined] = InfoPanelType.ruined_structure,
            [StructureStateType.Demolishing] = InfoPanelType.demolishWork,
            [StructureStateType.Deconstructing] = InfoPanelType.demolishWork,
            [StructureStateType.Placing] = InfoPanelType.structure,
            [StructureStateType.ExtraAdapting] = InfoPanelType.building_in_progress,
            [StructureStateType.Deadaptation] = InfoPanelType.deadaptation
        };
        private readonly Structure _structure;
        private readonly InfoPanelController _infoPanelController;

        public StructureInfoPanelSelector(Structure structure, InfoPanelController infoPanelController)
        {
            _structure = structure;
            _infoPanelController = infoPanelController;
        }
        

        public void ShowProperInfoPanel()
        {
            // An unmapped state leaves whatever panel is open untouched.
            if (!_stateToPanelTypes.TryGetValue(_structure.StateMachine.CurrentState.StateType, out var infoPanelType))
            {
                Debug.LogWarning($"Cannot find proper panel type for structure - {_structure.gameObject.name} in {_structure.StateMachine.CurrentState.StateType} state");
                return;
            }

            // Closing needs all four conditions. A panel of another type, or one for another
            // structure, falls through to ShowInfoPanelType instead.
            if (_infoPanelController.CurrentDisplayedPanel != null && 
                _infoPanelController.CurrentDisplayedPanel.panelType == infoPanelType && 
                _infoPanelController.CurrentDisplayedPanel.Structure != null && 
                _infoPanelController.CurrentDisplayedPanel.Structure == _structure)
            {
                _infoPanelController.CloseCurrentPanel(infoPanelType);
                if (_structure.StructureIcon != null)
                    _structure.StructureIcon.ChangeSelectionRingVisibility(false);
                return;
            }

            // The returned panel is used below without a null check, so ShowInfoPanelType must
            // return a panel.
            SpecificPanelInfo panelScreen = _infoPanelController.ShowInfoPanelType(infoPanelType, _structure);
            if (_structure.StructureIcon != null)
                _structure.StructureIcon.ChangeSelectionRingVisibility(true);
            panelScreen.SetPanelLooping(PlaceableObjectsController.Active, _structure);
        }
    }
}
