/*
 * Starts drags of a resource crate from a resource panel. CreateDragData records the crate, its
 * resource ID and the holder panel, and flags whether the holder is a soldier or a storage panel.
 * For those two holder types it also adds the source member or container and the container handler
 * for the drag. IsAvailable blocks drags of missing or empty crates.
 */
using Controllers.Dragging;
using Gameplay.Core;
using UI.InfoPanels.SquadPanelScripts;
using UnityEngine;
using UnityEngine.UI;

namespace UI.InfoPanels.NestedUIElements
{
    public class ResourceDragCaller : DragCaller
    {
        [SerializeField]
        private ResourcePanel resourcePanel;

        public override DragData CreateDragData()
        {
            // No panel or no crate means no drag data, so null is returned instead.
            if (resourcePanel == null || resourcePanel.ResourceCrate == null)
            {
                return null;
            }
            var dragData = new DragData()
            {
                ImageToCopy = imageToCopy,
                ResourcePanel = resourcePanel,
                DraggedResource = resourcePanel.ResourceCrate.ResourceID,
                ResourceCrate = resourcePanel.ResourceCrate,
                IsResourceFromMemberPanel = resourcePanel.ResourcePanelsHolder is SoldierPanel,
                IsResourceFromStoragePanel = resourcePanel.ResourcePanelsHolder is StoragePanel,
                SourcePanel = resourcePanel.ResourcePanelsHolder.ParentInfoPanel
            };
            // Holders of any other type leave the source and handler fields unset.
            if (resourcePanel.ResourcePanelsHolder is SoldierPanel soldierPanel)
            {
                dragData.SourceMember = soldierPanel.Character;
                dragData.DragContainerHandler = soldierPanel.Character.ItemsContainer;
            }
            else if (resourcePanel.ResourcePanelsHolder is StoragePanel storagePanel)
            {
                dragData.SourceContainer = storagePanel.ResourcesContainer;
                dragData.DragContainerHandler = storagePanel.ResourcesContainer;
            }

            return dragData;
        }

        protected override bool IsAvailable()
        {
            if (resourcePanel.ResourceCrate == null || resourcePanel.ResourceCrate.IsEmpty())
            {
                return false;
            }
            return true;
        }
    }
}
