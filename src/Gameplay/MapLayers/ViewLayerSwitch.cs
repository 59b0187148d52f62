/*
 * Wraps ViewLayersController with three player-facing operations: hide every layer, bring back a
 * recorded set, or toggle one group. HideAllLayers can snapshot the current data into
 * _previousLayers, and ShowPreviousLayers restores it. The static IgnoreLayerStates flag is raised
 * on hide and cleared on restore for other code to read.
 */
using ScriptableObjectScripts.UI;
using Zenject;

namespace Gameplay.MapLayers
{
    public class ViewLayerSwitch
    {
        [Inject] private readonly ViewLayersController _layersController;

        private ViewLayersData _previousLayers;
        
        /// <summary>
        /// Static, so it is shared by every instance and readable without one. It stays true from a
        /// hide until the next ShowPreviousLayers.
        /// </summary>
        public static bool IgnoreLayerStates = false;

        public void HideAllLayers(bool shouldRecordAsPreviousLayer = true)
        {
            // Records the current layers only when requested by the parameter.
            if (shouldRecordAsPreviousLayer)
                _previousLayers = ViewLayersController.ViewLayersData.GetCopy(_layersController.ViewLayerGroups);
            IgnoreLayerStates = true;
            
            _layersController.HideAllLayers();
        }

        /// <summary>
        /// Restores whatever snapshot was last recorded. If the latest hide skipped recording, that
        /// snapshot comes from an earlier hide.
        /// </summary>
        public void ShowPreviousLayers()
        {
            IgnoreLayerStates = false;
            _layersController.SetLayersFromData(_previousLayers);
        }

        /// <summary>
        /// Flips the group's current active state. The call is a no-op while the controller blocks
        /// player changes.
        /// </summary>
        public void SwitchLayerView(ViewLayerGroupId viewLayerGroupId)
        {
            if (_layersController.IsBlockForPlayerChanging)
                return;
            
            bool isActive = ViewLayersController.ViewLayersData.IsLayerGroupActive(viewLayerGroupId);

            _layersController.SetGroupLayerStatus(viewLayerGroupId, !isActive);
        }
    }
}
