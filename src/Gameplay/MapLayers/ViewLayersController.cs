/*
 * Owns the current visibility state of the view layer groups, kept in the static ViewLayersData
 * that other objects read directly. Every change path goes through OnLayersChange, which publishes
 * the new state through the signal bus, the OnLayersUpdated delegate and the info panel
 * controller. On a load signal the state is rebuilt from the saved statuses. Toggling the UI group
 * also blocks or unblocks info panels and input tips.
 */
using System;
using ScriptableObjectScripts.UI;
using Serialization;
using Object = UnityEngine.Object;

namespace Gameplay.MapLayers
{
    using UnityEngine;
    using Zenject;

    public class ViewLayersController : MonoBehaviour
    {
        public ViewLayerGroup[]
            ViewLayerGroups {
            get {
                return viewLayerGroups;
            }
        }

        /// <summary>
        /// This is only a flag set by the block methods; this class itself changes layers
        /// regardless of it.
        /// </summary>
        public bool IsBlockForPlayerChanging { get;
            private set; }

        [SerializeField] private ViewLayerGroup[] viewLayerGroups;
        public static ViewLayersData ViewLayersData;

        public Action<ViewLayersData> OnLayersUpdated;
        
        private SignalBus _signalBus;
        
        [Inject] 
        private Controllers.InfoPanelController _infoPanelController;
        [Inject]
        private Controllers.InputTipsController _inputTipsController;

        [Inject]
        public void Construct(SignalBus signalBus)
        {
            _signalBus = signalBus;
            _signalBus.Subscribe<OnLoadSignal>(LoadLastActivatedLayers);
            // The state starts from each group's ShouldBeActiveOnStart default; a later load
            // signal replaces it.
            ViewLayersData = new ViewLayersData(viewLayerGroups);
        }

        private void OnDestroy()
        {
            _signalBus.Unsubscribe<OnLoadSignal>(LoadLastActivatedLayers);
        }

        public void SetGroupLayerStatus(ViewLayerGroupId viewLayerGroupId, bool status)
        {
            ViewLayersData.SetGroupLayerStatus(viewLayerGroupId, status);

            OnLayersChange();

            // Hiding the UI group blocks info panels and input tips, and showing it unblocks them.
            if (viewLayerGroupId == ViewLayerGroupId.UIGroup)
            {
                if (status)
                {
                    _infoPanelController.BlockInfoPanels(false);
                    _inputTipsController.BlockInputTips(false);
                }
                else
                {
                    _infoPanelController.BlockInfoPanels();
                    _inputTipsController.BlockInputTips();
                }
            }
        }

        public void SetLayersFromData(ViewLayersData viewLayersData)
        {
            // Ids in the given data that match no group here are ignored, and groups that the data
            // omits keep their current status.
            foreach (ViewLayerGroupStatus viewLayerGroup in viewLayersData.ViewLayerGroupsStatuses)
            {
                ViewLayersData.SetGroupLayerStatus(viewLayerGroup.Id, viewLayerGroup.status);
            }
            OnLayersChange();
        }

        public void HideAllLayers()
        {
            foreach (ViewLayerGroup viewLayerGroup in viewLayerGroups)
            {
                ViewLayersData.SetGroupLayerStatus(viewLayerGroup.ViewLayerGroupId, false);
            }
            OnLayersChange();
        }
        
        public void BlockPlayerChanging()
        {
            IsBlockForPlayerChanging = true;
        }

        public void UnblockPlayerChanging()
        {
            IsBlockForPlayerChanging = false;
        }
        
        private void LoadLastActivatedLayers()
        {
            // Without saved statuses the current state is left as it is and no change is
            // published.
            if(SaveHandler.SaveData.ViewLayerGroupStatuses == null)
            {
                return;
            }

            ViewLayerGroupStatus[] lastViewLayerGroupStatuses = new ViewLayerGroupStatus[SaveHandler.SaveData.ViewLayerGroupStatuses.Length];
            
            for (int i = 0; i < lastViewLayerGroupStatuses.Length; i++)
            {
                lastViewLayerGroupStatuses[i] = new ViewLayerGroupStatus(SaveHandler.SaveData.ViewLayerGroupStatuses[i]);
            }
            
            // Rebuilding from the defaults first means that groups missing from the save fall back
            // to their start status.
            ViewLayersData = new ViewLayersData(viewLayerGroups);
            foreach (ViewLayerGroupStatus lastStatus in lastViewLayerGroupStatuses)
            {
                ViewLayersData.SetGroupLayerStatus(lastStatus.Id, lastStatus.status);
            }
            
            OnLayersChange();
        }

        private void OnLayersChange()
        {
            // Listeners receive the statuses array first, then the delegate runs, then the whole
            // data object is fired; the info panel is updated last.
            _signalBus.Fire(ViewLayersData.ViewLayerGroupsStatuses);
            OnLayersUpdated?.Invoke(ViewLayersData);
            _signalBus.Fire(ViewLayersData);
            
            _infoPanelController.OnLayersUpdated(ViewLayersData);
        }
    }
}
