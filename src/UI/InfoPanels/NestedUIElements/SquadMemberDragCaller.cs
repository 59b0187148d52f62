/*
 * Starts drags of a squad member from its soldier panel: the drag data carries only the panel's
 * character, and with no character the drag is unavailable and CreateDragData returns null.
 */
using Controllers.Dragging;
using Gameplay.Core;
using UI.InfoPanels.SquadPanelScripts;
using UnityEngine;

namespace UI.InfoPanels.NestedUIElements
{
    public class SquadMemberDragCaller : DragCaller
    {
        [SerializeField]
        private SoldierPanel soldierPanel;
        
        public override DragData CreateDragData()
        {
            if (soldierPanel.Character == null)
            {
                return null;
            }
            return new DragData()
            {
                DraggedMember = soldierPanel.Character
            };
        }

        protected override bool IsAvailable()
        {
            return soldierPanel.Character != null;
        }
    }
}
