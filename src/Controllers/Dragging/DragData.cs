/*
 * Carries what is known about one drag: what is dragged (a resource or a squad member), where it
 * came from and which container handles it. The two flags tell the drop strategies whether the
 * resource left a soldier's panel or a storage panel.
 */
using Controllers.Dragging.Strategies;
using Gameplay.GameResources;
using Gameplay.Units;
using Gameplay.Units.Characters;
using UI.InfoPanels;
using UI.InfoPanels.SquadPanelScripts;
using UnityEngine.UI;

namespace Controllers.Dragging
{
    public class DragData
    {
        public Image ImageToCopy;
        public ResourcePanel ResourcePanel;
        public ResourceID DraggedResource;
        public ResourceCrate ResourceCrate;
        public ResourcesContainer SourceContainer;
        public Character SourceMember;
        public Character DraggedMember;
        public SpecificPanelInfo SourcePanel;
        public IDragContainerHandler DragContainerHandler;

        public bool IsResourceFromMemberPanel;
        public bool IsResourceFromStoragePanel;

        /// <summary>
        /// Requires ResourcePanel to be set. Returns the soldier's group or the storage panel's
        /// displayed squad, and otherwise null.
        /// </summary>
        public Group GetSquad()
        {
            if (ResourcePanel.ResourcePanelsHolder is SoldierPanel soldierPanel)
            {
                return soldierPanel.Character.Group;
            }
            if (ResourcePanel.ResourcePanelsHolder is StoragePanel storagePanel)
            {
                return storagePanel.DisplayedSquad;
            }
            return null;
        }
    }
}
